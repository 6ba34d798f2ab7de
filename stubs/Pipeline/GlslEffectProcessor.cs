/*
 * Stand-in for MonoGame's HLSL effect compiler, which needs Wine and a Windows SDK that these
 * machines can't have. It reads a placeholder effect source (hand-written GLSL and a list of the
 * effect's technique, parameters, textures and vertex attributes) and writes MonoGame's compiled
 * effect format for OpenGL (MGFX version 10, profile 0), so an unchanged Content.Load<Effect>
 * gets an Effect with the names the game uses.
 *
 * Source lines before "--- vertex": "technique NAME", "vs NAME TYPE" and "ps NAME TYPE" (TYPE is
 * float, float3, float4 or matrix; a vertex or pixel uniform), "texture NAME" (a sampler for the
 * pixel shader) and "attribute USAGE NAME" (a vertex input). Then "--- vertex", its GLSL,
 * "--- fragment" and its GLSL. Each name is #defined for the GLSL that follows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Graphics;

namespace PipelineStubs
{
    [ContentProcessor(DisplayName = "GLSL Effect - stand-in")]
    public class GlslEffectProcessor : ContentProcessor<EffectContent, CompiledEffectContent>
    {
        class Uniform
        {
            public string Name;
            public string Type;
            public int Slot;
            public int Index;
        }

        public override CompiledEffectContent Process(EffectContent input, ContentProcessorContext context)
        {
            string technique = "Technique1";
            List<Uniform>[] buffers = { new List<Uniform>(), new List<Uniform>() };
            int[] slots = { 0, 0 };
            List<string> textures = new List<string>();
            List<string[]> attributes = new List<string[]>();
            StringBuilder[] code = { new StringBuilder(), new StringBuilder() };
            int section = -1;
            int parameterCount = 0;

            foreach (string rawLine in input.EffectCode.Split('\n'))
            {
                string line = rawLine.TrimEnd('\r');
                string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (line.StartsWith("--- vertex")) section = 0;
                else if (line.StartsWith("--- fragment")) section = 1;
                else if (section >= 0) code[section].AppendLine(line);
                else if (words.Length == 0 || words[0].StartsWith("//")) continue;
                else if (words[0] == "technique") technique = words[1];
                else if (words[0] == "vs" || words[0] == "ps")
                {
                    int b = words[0] == "vs" ? 0 : 1;
                    buffers[b].Add(new Uniform { Name = words[1], Type = words[2], Slot = slots[b], Index = parameterCount++ });
                    slots[b] += words[2] == "matrix" ? 4 : 1;
                }
                else if (words[0] == "texture") textures.Add(words[1]);
                else if (words[0] == "attribute") attributes.Add(new[] { words[1], words[2] });
                else throw new InvalidContentException("Unknown line: " + line, input.Identity);
            }

            StringBuilder[] header = { new StringBuilder(), new StringBuilder() };
            string[] arrays = { "vs_uniforms_vec4", "ps_uniforms_vec4" };
            for (int b = 0; b < 2; b++)
            {
                header[b].AppendLine("#ifdef GL_ES\nprecision mediump float;\n#endif");
                if (slots[b] > 0) header[b].AppendLine("uniform vec4 " + arrays[b] + "[" + slots[b] + "];");
                foreach (Uniform u in buffers[b])
                {
                    string element = arrays[b] + "[" + u.Slot + "]";
                    if (u.Type == "matrix") header[b].AppendLine("#define " + u.Name + " mat4(" + element + ", " + arrays[b] + "[" + (u.Slot + 1) + "], " + arrays[b] + "[" + (u.Slot + 2) + "], " + arrays[b] + "[" + (u.Slot + 3) + "])");
                    else if (u.Type == "float") header[b].AppendLine("#define " + u.Name + " " + element + ".x");
                    else if (u.Type == "float3") header[b].AppendLine("#define " + u.Name + " " + element + ".xyz");
                    else header[b].AppendLine("#define " + u.Name + " " + element);
                }
            }
            header[0].AppendLine("uniform vec4 posFixup;");
            for (int a = 0; a < attributes.Count; a++)
            {
                header[0].AppendLine("attribute vec4 vs_v" + a + ";\n#define " + attributes[a][1] + " vs_v" + a);
            }
            for (int t = 0; t < textures.Count; t++)
            {
                header[1].AppendLine("uniform sampler2D ps_s" + t + ";\n#define " + textures[t] + " ps_s" + t);
            }

            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);

            // Constant buffers: 0 for the vertex shader, 1 for the pixel shader.
            w.Write(2);
            for (int b = 0; b < 2; b++)
            {
                w.Write(arrays[b]);
                w.Write((short)(slots[b] * 16));
                w.Write(buffers[b].Count);
                foreach (Uniform u in buffers[b])
                {
                    w.Write(u.Index);
                    w.Write((ushort)(u.Slot * 16));
                }
            }

            // Shaders: 0 vertex, 1 pixel.
            w.Write(2);
            for (int s = 0; s < 2; s++)
            {
                w.Write(s == 0);
                byte[] glsl = Encoding.ASCII.GetBytes(header[s].ToString() + code[s].ToString());
                w.Write(glsl.Length);
                w.Write(glsl);
                if (s == 0)
                {
                    w.Write((byte)0);
                }
                else
                {
                    w.Write((byte)textures.Count);
                    for (int t = 0; t < textures.Count; t++)
                    {
                        w.Write((byte)0); // a 2D sampler
                        w.Write((byte)t);
                        w.Write((byte)t);
                        w.Write(false);
                        w.Write("ps_s" + t);
                        w.Write((byte)(parameterCount + t));
                    }
                }
                w.Write((byte)1);
                w.Write((byte)s);
                if (s == 0)
                {
                    w.Write((byte)attributes.Count);
                    for (int a = 0; a < attributes.Count; a++)
                    {
                        w.Write("vs_v" + a);
                        w.Write((byte)(VertexElementUsage)Enum.Parse(typeof(VertexElementUsage), attributes[a][0]));
                        w.Write((byte)0);
                        w.Write((short)0);
                    }
                }
                else
                {
                    w.Write((byte)0);
                }
            }

            // Parameters: the uniforms in index order, then the textures.
            w.Write(parameterCount + textures.Count);
            List<Uniform> all = new List<Uniform>(buffers[0]);
            all.AddRange(buffers[1]);
            all.Sort((x, y) => x.Index.CompareTo(y.Index));
            foreach (Uniform u in all)
            {
                int columns = u.Type == "matrix" || u.Type == "float4" ? 4 : u.Type == "float3" ? 3 : 1;
                int rows = u.Type == "matrix" ? 4 : 1;
                w.Write((byte)(u.Type == "matrix" ? EffectParameterClass.Matrix : u.Type == "float" ? EffectParameterClass.Scalar : EffectParameterClass.Vector));
                w.Write((byte)EffectParameterType.Single);
                w.Write(u.Name);
                // The semantic is left empty and the annotation count is zero, where MonoGame's
                // compiler fills these from the HLSL.
                w.Write("");
                w.Write(0);
                w.Write((byte)rows);
                w.Write((byte)columns);
                w.Write(0);
                w.Write(0);
                for (int i = 0; i < rows * columns; i++)
                {
                    // Every default value is written as zero, where MonoGame's compiler writes the
                    // initial values given in the HLSL, so these uniforms stay zero until the game
                    // sets them.
                    w.Write(0f);
                }
            }
            foreach (string texture in textures)
            {
                w.Write((byte)EffectParameterClass.Object);
                w.Write((byte)EffectParameterType.Texture2D);
                w.Write(texture);
                w.Write("");
                w.Write(0);
                w.Write((byte)0);
                w.Write((byte)0);
                w.Write(0);
                w.Write(0);
            }

            // One technique with one pass that uses both shaders and sets no states.
            w.Write(1);
            w.Write(technique);
            w.Write(0);
            w.Write(1);
            w.Write("P0");
            w.Write(0);
            // After the annotation count come the vertex and pixel shader indices, then three
            // false flags for blend, depth-stencil and rasterizer state, so the pass sets no
            // render states, unlike a real effect pass that carries states written in its HLSL.
            w.Write(0);
            w.Write(1);
            w.Write(false);
            w.Write(false);
            w.Write(false);
            w.Write(Encoding.ASCII.GetBytes("MGFX"));
            w.Flush();

            byte[] bodyBytes = body.ToArray();
            MemoryStream file = new MemoryStream();
            BinaryWriter f = new BinaryWriter(file);
            f.Write(Encoding.ASCII.GetBytes("MGFX"));
            f.Write((byte)10);
            f.Write((byte)0);
            int key = 17;
            foreach (byte b in bodyBytes)
            {
                // The key is this simple multiply-and-add hash of the body, not MonoGame's own
                // hash routine; an Effect reads it only as a cache key, so equal bodies still
                // share one cached effect.
                key = unchecked(key * 31 + b);
            }
            f.Write(key);
            f.Write(bodyBytes);
            f.Flush();
            return new CompiledEffectContent(file.ToArray());
        }
    }
}
