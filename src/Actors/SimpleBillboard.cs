/*
 * Draws one textured square that turns to face the camera. The constructor loads the effect and
 * builds a 100 by 100 quad in vertex and index buffers once. Callers then swap the texture with
 * SetTexture and call RenderBillBoard for each sprite, passing a transform, an alpha and the
 * camera. Each render binds the quad, sets depth-read and additive blending, and draws. It then
 * unbinds the buffers and restores the prior blend and rasterizer states.
 */
using System;
using ChaseCameraSample;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FenriTro.Actors
{
    public class SimpleBillboard
    {
        private EscapeEngine escapeEngine;
        private Effect effect;
        /// <summary>
        /// Because this is a struct, the texture and buffers are stored inline in this object.
        /// </summary>
        private Billboard billboard;

        public bool bRandomRotation = true;
        public SimpleBillboard(EscapeEngine escapeEngine)
        {
            this.escapeEngine = escapeEngine;
            effect = escapeEngine.Content.Load<Effect>("effects/Albedo");
            InitBillboard(100.0f, 100.0f, new Vector3(0.0f, 0.0f, 0.0f));
        }
        public void SetTexture(Microsoft.Xna.Framework.Graphics.Texture2D texture)
        {
            // The texture is assigned only when it differs from the current one.
            if (billboard.texture == texture)
            {
            }
            else
            {
                billboard.texture = texture;
            }
        }
        private struct Billboard
        {    
            public const float BILLBOARD_SIZE = 128.0f;

            public Texture2D texture;
            public VertexBuffer vertexBuffer;
            public IndexBuffer indexBuffer;
        }
        
        

        /// <summary>
        /// The quad lies in the XY plane, centred on position, with V running downward. Vertices go
        /// top-left, top-right, bottom-left, bottom-right, with UV (0,0) at the top-left. At 100 by
        /// 100 the corners sit at ±50.
        /// </summary>
        void InitBillboard(float width, float height, Vector3 position)
        {
            float halfWidth = width * 0.5f;
            float halfHeight = height * 0.5f;

            Vector3 v1 = new Vector3(-halfWidth, halfHeight, 0);
            Vector3 v2 = new Vector3(halfWidth, halfHeight, 0);
            Vector3 v3 = new Vector3(-halfWidth, -halfHeight, 0);
            Vector3 v4 = new Vector3(halfWidth, -halfHeight, 0);

            // positions and tex coords
            VertexPositionTexture[] vertexArray = new VertexPositionTexture[] {
            new VertexPositionTexture( position + v1, new Vector2(0.0f, 0.0f) ),
            new VertexPositionTexture( position + v2, new Vector2(1.0f, 0.0f ) ),
            new VertexPositionTexture( position + v3, new Vector2(0.0f, 1.0f) ),
            new VertexPositionTexture( position + v4, new Vector2(1.0f, 1.0f) ) };

            billboard.vertexBuffer = new VertexBuffer(escapeEngine.GraphicsDevice, typeof(VertexPositionTexture), vertexArray.Length, BufferUsage.WriteOnly);
            billboard.vertexBuffer.SetData<VertexPositionTexture>(vertexArray);

            // The two triangles, 0-1-2 and 2-1-3, share the 1-2 diagonal. Culling is turned off
            // when drawing, so their winding does not decide visibility.
            short[] indexArray = new short[6] { 0, 1, 2, 2, 1, 3 };

            billboard.indexBuffer = new IndexBuffer(escapeEngine.GraphicsDevice, IndexElementSize.SixteenBits, indexArray.Length, BufferUsage.WriteOnly);
            billboard.indexBuffer.SetData<short>(indexArray);
        }
        public void RenderBillBoard(Vector3 position, Matrix Transform, float alpha, ChaseCameraSample.ChaseCamera camera)
        {
            escapeEngine.GraphicsDevice.SetVertexBuffer(billboard.vertexBuffer);
            escapeEngine.GraphicsDevice.Indices = billboard.indexBuffer;

            // Preserve the current RasterizerState so that we can restore it later
            RasterizerState priorRasterizerState = escapeEngine.GraphicsDevice.RasterizerState;

            // Preserve the current BlendState so that we can restore it later
            BlendState priorBlendState = escapeEngine.GraphicsDevice.BlendState;

            // DepthRead tests against the depth buffer without writing to it, so overlapping
            // sprites do not hide each other. Additive blending brightens what lies behind rather
            // than covering it.
            escapeEngine.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            escapeEngine.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            escapeEngine.GraphicsDevice.BlendState = BlendState.Additive;

            // Transform is applied first, in the quad's own space. A Z rotation spins the sprite
            // within its face and a scale resizes it before CreateBillboard turns it toward the
            // camera and moves it to position.
            Matrix worldTransform = Transform * Matrix.CreateBillboard(position, camera.Position, Vector3.Up, null);

            // These names must match parameters declared in the loaded effect.
            effect.Parameters["world"].SetValue(worldTransform);
            effect.Parameters["view"].SetValue(camera.View);

            effect.Parameters["projection"].SetValue(camera.Projection);

            effect.Parameters["colorMap"].SetValue(billboard.texture);
            effect.Parameters["alpha"].SetValue(alpha);

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Draws 2 triangles from the four vertices, once for each pass of the current
                // technique.
                escapeEngine.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, billboard.vertexBuffer.VertexCount, 0, 2);
            }

            //Now to put'ems back the way we found'em
            escapeEngine.GraphicsDevice.SetVertexBuffer(null);
            escapeEngine.GraphicsDevice.Indices = null;
            escapeEngine.GraphicsDevice.BlendState = priorBlendState;
            escapeEngine.GraphicsDevice.RasterizerState = priorRasterizerState;
        }
    }
}
