/*
 * Small working replacement for the CpuSkinningDataTypes sample library (runtime side; sample code
 * no registry serves). A CpuSkinnedModel holds parts whose vertices are skinned on the CPU with
 * the bone matrices of an AnimationPlayer. Its content side is stubs/Pipeline.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CpuSkinningDataTypes
{
    public class Keyframe
    {
        public int Bone;
        public TimeSpan Time;
        public Matrix Transform;

        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }
    }

    public class AnimationClip
    {
        public TimeSpan Duration;
        /// <summary>
        /// Sorted by time.
        /// </summary>
        public List<Keyframe> Keyframes;

        public AnimationClip(TimeSpan duration, List<Keyframe> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes;
        }
    }

    public class SkinningData
    {
        public Dictionary<string, AnimationClip> AnimationClips;
        public List<Matrix> BindPose;
        public List<Matrix> InverseBindPose;
        /// <summary>
        /// Parent index of each bone, -1 for the root; a parent always comes before its children.
        /// </summary>
        public List<int> SkeletonHierarchy;
        public Dictionary<string, int> BoneIndices;
    }

    public class AnimationPlayer
    {
        SkinningData skinningData;
        TimeSpan currentTime;
        int currentKeyframe;
        Matrix[] boneTransforms;

        public AnimationClip CurrentClip { get; private set; }
        public Matrix[] WorldTransforms { get; private set; }
        public Matrix[] SkinTransforms { get; private set; }

        public AnimationPlayer(SkinningData skinningData)
        {
            this.skinningData = skinningData;
            boneTransforms = new Matrix[skinningData.BindPose.Count];
            WorldTransforms = new Matrix[boneTransforms.Length];
            SkinTransforms = new Matrix[boneTransforms.Length];
        }

        public void StartClip(AnimationClip clip)
        {
            CurrentClip = clip;
            currentTime = TimeSpan.Zero;
            currentKeyframe = 0;
            skinningData.BindPose.CopyTo(boneTransforms, 0);
            Update(TimeSpan.Zero, false, Matrix.Identity);
        }

        /// <summary>
        /// Advances (or sets) the clip time, looping past its end, and recomputes the bone, world
        /// and skin matrices.
        /// </summary>
        public void Update(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform)
        {
            if (relativeToCurrentTime)
            {
                time += currentTime;
            }
            // Absolute times are wrapped into the clip too, and a clip of zero length pins the
            // time at zero. The XNA skinned-model sample's AnimationPlayer instead throws
            // ArgumentOutOfRangeException for a time outside the clip.
            if (CurrentClip.Duration > TimeSpan.Zero)
            {
                while (time >= CurrentClip.Duration)
                {
                    time -= CurrentClip.Duration;
                }
            }
            else
            {
                time = TimeSpan.Zero;
            }

            // Looping back starts the keyframes again from the bind pose.
            if (time < currentTime)
            {
                currentKeyframe = 0;
                skinningData.BindPose.CopyTo(boneTransforms, 0);
            }
            currentTime = time;

            List<Keyframe> keyframes = CurrentClip.Keyframes;
            while (currentKeyframe < keyframes.Count && keyframes[currentKeyframe].Time <= currentTime)
            {
                boneTransforms[keyframes[currentKeyframe].Bone] = keyframes[currentKeyframe].Transform;
                currentKeyframe++;
            }

            for (int bone = 0; bone < boneTransforms.Length; bone++)
            {
                int parent = skinningData.SkeletonHierarchy[bone];
                WorldTransforms[bone] = boneTransforms[bone] * (parent < 0 ? rootTransform : WorldTransforms[parent]);
                SkinTransforms[bone] = skinningData.InverseBindPose[bone] * WorldTransforms[bone];
            }
        }
    }

    public struct CpuVertex
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;
        public int[] BlendIndices;
        public float[] BlendWeights;
    }

    public class CpuSkinnedModelPart
    {
        CpuVertex[] vertices;
        short[] indices;
        VertexPositionNormalTexture[] skinnedVertices;
        Matrix[] bones;

        public CpuSkinnedModelPart(CpuVertex[] vertices, short[] indices)
        {
            this.vertices = vertices;
            this.indices = indices;
            skinnedVertices = new VertexPositionNormalTexture[vertices.Length];
        }

        public void SetBones(Matrix[] bones)
        {
            this.bones = bones;
        }

        /// <summary>
        /// Skins every vertex with the bones last set and draws the part with each pass of the
        /// effect's current technique.
        /// </summary>
        public void Draw(GraphicsDevice graphicsDevice, Effect effect)
        {
            for (int v = 0; v < vertices.Length; v++)
            {
                Matrix skin = new Matrix();
                for (int w = 0; w < vertices[v].BlendIndices.Length; w++)
                {
                    skin += bones[vertices[v].BlendIndices[w]] * vertices[v].BlendWeights[w];
                }
                skinnedVertices[v].Position = Vector3.Transform(vertices[v].Position, skin);
                skinnedVertices[v].Normal = Vector3.Normalize(Vector3.TransformNormal(vertices[v].Normal, skin));
                skinnedVertices[v].TextureCoordinate = vertices[v].TextureCoordinate;
            }
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, skinnedVertices, 0, skinnedVertices.Length, indices, 0, indices.Length / 3);
            }
        }
    }

    public class CpuSkinnedModel
    {
        public List<CpuSkinnedModelPart> Parts = new List<CpuSkinnedModelPart>();
        public SkinningData SkinningData;
    }

    /// <summary>
    /// Reads what the pipeline's CpuSkinnedModelWriter writes.
    /// </summary>
    public class CpuSkinnedModelReader : ContentTypeReader<CpuSkinnedModel>
    {
        protected override CpuSkinnedModel Read(ContentReader input, CpuSkinnedModel existingInstance)
        {
            CpuSkinnedModel model = new CpuSkinnedModel();
            int partCount = input.ReadInt32();
            for (int p = 0; p < partCount; p++)
            {
                CpuVertex[] vertices = new CpuVertex[input.ReadInt32()];
                for (int v = 0; v < vertices.Length; v++)
                {
                    vertices[v].Position = input.ReadVector3();
                    vertices[v].Normal = input.ReadVector3();
                    vertices[v].TextureCoordinate = input.ReadVector2();
                    int weights = input.ReadInt32();
                    vertices[v].BlendIndices = new int[weights];
                    vertices[v].BlendWeights = new float[weights];
                    for (int w = 0; w < weights; w++)
                    {
                        vertices[v].BlendIndices[w] = input.ReadInt32();
                        vertices[v].BlendWeights[w] = input.ReadSingle();
                    }
                }
                short[] indices = new short[input.ReadInt32()];
                for (int i = 0; i < indices.Length; i++)
                {
                    indices[i] = input.ReadInt16();
                }
                model.Parts.Add(new CpuSkinnedModelPart(vertices, indices));
            }

            SkinningData data = new SkinningData();
            data.BindPose = new List<Matrix>();
            data.InverseBindPose = new List<Matrix>();
            data.SkeletonHierarchy = new List<int>();
            data.BoneIndices = new Dictionary<string, int>();
            int boneCount = input.ReadInt32();
            for (int b = 0; b < boneCount; b++)
            {
                data.BoneIndices[input.ReadString()] = b;
                data.SkeletonHierarchy.Add(input.ReadInt32());
                data.BindPose.Add(input.ReadMatrix());
                data.InverseBindPose.Add(input.ReadMatrix());
            }
            data.AnimationClips = new Dictionary<string, AnimationClip>();
            int clipCount = input.ReadInt32();
            for (int c = 0; c < clipCount; c++)
            {
                string name = input.ReadString();
                TimeSpan duration = new TimeSpan(input.ReadInt64());
                List<Keyframe> keyframes = new List<Keyframe>();
                int keyframeCount = input.ReadInt32();
                for (int k = 0; k < keyframeCount; k++)
                {
                    keyframes.Add(new Keyframe(input.ReadInt32(), new TimeSpan(input.ReadInt64()), input.ReadMatrix()));
                }
                data.AnimationClips[name] = new AnimationClip(duration, keyframes);
            }
            model.SkinningData = data;
            return model;
        }
    }
}
