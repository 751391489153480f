// Loader logo: a textured VertexPositionColorTexture quad.

uniform mat4 World;
uniform mat4 View;
uniform mat4 Projection;
uniform float ViewportWidth;
uniform float ViewportHeight;
uniform vec2 CameraPosition;

attribute vec4 a_position;
attribute vec4 a_color;
attribute vec2 a_texcoord0;

varying vec4 v_color;
varying vec2 v_texcoord;

void main()
{
    gl_Position = Projection * View * World * a_position;
    v_color = a_color;
    v_texcoord = a_texcoord0;
}
