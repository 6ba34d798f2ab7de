/*
 * Content side of the CPU skinning replacement (stubs/CpuSkinning holds the runtime side): turns
 * a skinned, animated model (a skeleton, its clips and meshes with bone weights) into the data
 * that CpuSkinningDataTypes.CpuSkinnedModelReader reads.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace PipelineStubs
{
    public class CpuSkinnedModelContent
    {
        public List<BoneContent> Bones;
        public List<int> Parents = new List<int>();
        public List<KeyValuePair<string, AnimationContent>> Clips = new List<KeyValuePair<string, AnimationContent>>();
        public List<List<object[]>> PartVertices = new List<List<object[]>>();
        public List<List<int>> PartIndices = new List<List<int>>();
    }

    [ContentProcessor(DisplayName = "CPU Skinned Model - stand-in")]
    public class CpuSkinnedModelProcessor : ContentProcessor<NodeContent, CpuSkinnedModelContent>
    {
        public override CpuSkinnedModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            // Nothing here checks that a skeleton was found. The XNA skinned-model sample's
            // processor throws an InvalidContentException when FindSkeleton gives null.
            BoneContent skeleton = MeshHelper.FindSkeleton(input);
            CpuSkinnedModelContent model = new CpuSkinnedModelContent();
            model.Bones = new List<BoneContent>(MeshHelper.FlattenSkeleton(skeleton));
            Dictionary<string, int> boneIndices = new Dictionary<string, int>();
            foreach (BoneContent bone in model.Bones)
            {
                boneIndices[bone.Name] = boneIndices.Count;
                model.Parents.Add(bone.Parent is BoneContent && bone != skeleton ? model.Bones.IndexOf((BoneContent)bone.Parent) : -1);
            }
            foreach (KeyValuePair<string, AnimationContent> clip in skeleton.Animations)
            {
                model.Clips.Add(clip);
            }
            addMeshes(input, model, boneIndices);
            return model;
        }

        void addMeshes(NodeContent node, CpuSkinnedModelContent model, Dictionary<string, int> boneIndices)
        {
            MeshContent mesh = node as MeshContent;
            if (mesh != null)
            {
                MeshHelper.CalculateNormals(mesh, false);
                Matrix transform = mesh.AbsoluteTransform;
                foreach (GeometryContent geometry in mesh.Geometry)
                {
                    List<object[]> vertices = new List<object[]>();
                    VertexChannel<BoneWeightCollection> weights = geometry.Vertices.Channels.Get<BoneWeightCollection>(VertexChannelNames.Weights(0));
                    for (int v = 0; v < geometry.Vertices.VertexCount; v++)
                    {
                        Vector2 uv = geometry.Vertices.Channels.Contains(VertexChannelNames.TextureCoordinate(0)) ? geometry.Vertices.Channels.Get<Vector2>(VertexChannelNames.TextureCoordinate(0))[v] : Vector2.Zero;
                        BoneWeightCollection vertexWeights = weights[v];
                        vertexWeights.NormalizeWeights();
                        List<int> bones = new List<int>();
                        List<float> amounts = new List<float>();
                        foreach (BoneWeight weight in vertexWeights)
                        {
                            bones.Add(boneIndices[weight.BoneName]);
                            amounts.Add(weight.Weight);
                        }
                        vertices.Add(new object[] {
                            Vector3.Transform(geometry.Vertices.Positions[v], transform),
                            Vector3.Normalize(Vector3.TransformNormal(geometry.Vertices.Channels.Get<Vector3>(VertexChannelNames.Normal(0))[v], transform)),
                            uv, bones, amounts });
                    }
                    model.PartVertices.Add(vertices);
                    model.PartIndices.Add(new List<int>(geometry.Indices));
                }
            }
            foreach (NodeContent child in node.Children)
            {
                addMeshes(child, model, boneIndices);
            }
        }
    }

    [ContentTypeWriter]
    public class CpuSkinnedModelWriter : ContentTypeWriter<CpuSkinnedModelContent>
    {
        protected override void Write(ContentWriter output, CpuSkinnedModelContent value)
        {
            output.Write(value.PartVertices.Count);
            for (int p = 0; p < value.PartVertices.Count; p++)
            {
                output.Write(value.PartVertices[p].Count);
                foreach (object[] vertex in value.PartVertices[p])
                {
                    output.Write((Vector3)vertex[0]);
                    output.Write((Vector3)vertex[1]);
                    output.Write((Vector2)vertex[2]);
                    List<int> bones = (List<int>)vertex[3];
                    List<float> amounts = (List<float>)vertex[4];
                    output.Write(bones.Count);
                    for (int w = 0; w < bones.Count; w++)
                    {
                        output.Write(bones[w]);
                        output.Write(amounts[w]);
                    }
                }
                output.Write(value.PartIndices[p].Count);
                foreach (int index in value.PartIndices[p])
                {
                    output.Write((short)index);
                }
            }

            output.Write(value.Bones.Count);
            for (int b = 0; b < value.Bones.Count; b++)
            {
                output.Write(value.Bones[b].Name);
                output.Write(value.Parents[b]);
                output.Write(value.Bones[b].Transform);
                output.Write(Matrix.Invert(value.Bones[b].AbsoluteTransform));
            }

            output.Write(value.Clips.Count);
            foreach (KeyValuePair<string, AnimationContent> clip in value.Clips)
            {
                List<object[]> keyframes = new List<object[]>();
                foreach (KeyValuePair<string, AnimationChannel> channel in clip.Value.Channels)
                {
                    int bone = value.Bones.FindIndex(b => b.Name == channel.Key);
                    foreach (AnimationKeyframe keyframe in channel.Value)
                    {
                        keyframes.Add(new object[] { bone, keyframe.Time, keyframe.Transform });
                    }
                }
                keyframes.Sort((x, y) => ((TimeSpan)x[1]).CompareTo((TimeSpan)y[1]));
                output.Write(clip.Key);
                output.Write(clip.Value.Duration.Ticks);
                output.Write(keyframes.Count);
                foreach (object[] keyframe in keyframes)
                {
                    output.Write((int)keyframe[0]);
                    output.Write(((TimeSpan)keyframe[1]).Ticks);
                    output.Write((Matrix)keyframe[2]);
                }
            }
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "CpuSkinningDataTypes.CpuSkinnedModelReader, EscapeEngine";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "CpuSkinningDataTypes.CpuSkinnedModel, EscapeEngine";
        }
    }
}
