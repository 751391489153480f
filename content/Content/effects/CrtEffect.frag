// Texture sample times vertex color, seen on a CRT: every other pair of window rows is darker
// (scanlines) and the picture darkens towards its edges.

uniform sampler2D Texture;
uniform float ViewportWidth;
uniform float ViewportHeight;

varying vec4 v_color;
varying vec2 v_texcoord;

void main()
{
    vec4 color = texture2D(Texture, v_texcoord) * v_color;
    float scanline = mod(floor(gl_FragCoord.y / 2.0), 2.0) < 1.0 ? 1.0 : 0.8;
    vec2 p = gl_FragCoord.xy / vec2(ViewportWidth, ViewportHeight) - 0.5;
    float vignette = 1.0 - 0.5 * dot(p, p);
    gl_FragColor = vec4(color.rgb * scanline * vignette, color.a);
}
