// Placeholder effect source for the GLSL effect stand-in (stubs/Pipeline/GlslEffectProcessor.cs):
// the robots' lighting, one directional light (set by BasicLevel.updateEffect) on the colour map,
// the normal map bending the vertex normal, the light map adding its glow.
technique NormalMappingDirectionalLighting
vs worldViewProjectionMatrix matrix
vs worldMatrix matrix
vs worldInverseTransposeMatrix matrix
vs cameraPos float3
ps lightDirection float3
ps lightColor float4
texture colorMapTexture
texture normalMapTexture
texture lightMapTexture
attribute Position inPosition
attribute Normal inNormal
attribute TextureCoordinate inTexCoord
--- vertex
varying vec4 vTexCoord;
varying vec3 vNormal;
varying vec3 vToCamera;
void main()
{
    gl_Position = inPosition * worldViewProjectionMatrix;
    vTexCoord = inTexCoord;
    vNormal = (vec4(inNormal.xyz, 0.0) * worldInverseTransposeMatrix).xyz;
    vToCamera = cameraPos - (inPosition * worldMatrix).xyz;
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
--- fragment
varying vec4 vTexCoord;
varying vec3 vNormal;
varying vec3 vToCamera;
void main()
{
    vec3 bend = texture2D(normalMapTexture, vTexCoord.xy).xyz * 2.0 - 1.0;
    vec3 n = normalize(normalize(vNormal) + 0.2 * vec3(bend.x, 0.0, bend.y));
    float diffuse = max(dot(n, -lightDirection), 0.0);
    float specular = pow(max(dot(reflect(lightDirection, n), normalize(vToCamera)), 0.0), 16.0) * 0.3;
    vec4 color = texture2D(colorMapTexture, vTexCoord.xy);
    vec3 glow = texture2D(lightMapTexture, vTexCoord.xy).rgb * 0.3;
    gl_FragColor = vec4(color.rgb * (0.35 + diffuse * lightColor.rgb) + specular + glow, color.a);
}
