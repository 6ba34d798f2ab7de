// Placeholder effect source for the GLSL effect stand-in (stubs/Pipeline/GlslEffectProcessor.cs):
// a textured quad scaled by alpha.
technique Albedo
vs world matrix
vs view matrix
vs projection matrix
ps alpha float
texture colorMap
attribute Position inPosition
attribute TextureCoordinate inTexCoord
--- vertex
varying vec4 vTexCoord;
void main()
{
    gl_Position = inPosition * world * view * projection;
    vTexCoord = inTexCoord;
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
--- fragment
varying vec4 vTexCoord;
void main()
{
    gl_FragColor = texture2D(colorMap, vTexCoord.xy) * alpha;
}
