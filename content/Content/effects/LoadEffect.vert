// Loader bars: VertexPositionColorTexture quads drawn in their vertex color.

uniform mat4 World;
uniform mat4 View;
uniform mat4 Projection;
uniform float ViewportWidth;
uniform float ViewportHeight;
uniform vec2 CameraPosition;

attribute vec4 a_position;
attribute vec4 a_color;

varying vec4 v_color;

void main()
{
    gl_Position = Projection * View * World * a_position;
    v_color = a_color;
}
