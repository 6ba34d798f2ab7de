/*
 * Draws a quad covering the whole viewport so a shader effect can run over every screen pixel. The
 * constructor builds a four-vertex buffer in clip-space coordinates and a six-index buffer
 * describing two triangles. Draw binds both buffers to the device and issues one indexed draw per
 * pass of the effect's current technique. No transform is applied, so the caller sets the
 * technique and its parameters before calling Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace FenriTro.Viewer
{
    public class fullScreenQuad
    {
        private GraphicsDevice device;
        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;


        public fullScreenQuad(GraphicsDevice device)
        {
            this.device = device;

            // Full-screen quad geometry data.
            
             // Corners run from -1 to 1 in x and y with z at 0. The texture v coordinate is
             // flipped against y, so the clip-space top (y = 1) samples texture row 0 and the
             // image appears upright.
             CustomVertex1[] vertices = new CustomVertex1[]
        {
                new CustomVertex1(new Vector3(-1, -1,0), new Vector2(0, 1)),
                new CustomVertex1(new Vector3(-1, 1,0),new Vector2(0, 0)),
                new CustomVertex1(new Vector3(1, -1,0), new Vector2(1, 1)),
                new CustomVertex1(new Vector3(1, 1,0), new Vector2(1, 0)),
        };

            // Set up a vertex buffer for the full-screen quad.
            vertexBuffer = new VertexBuffer(device, CustomVertex1.VertexDeclaration, 4, BufferUsage.WriteOnly);
            vertexBuffer.SetData(vertices);


            // Create a full-screen quad index buffer.
            short[] indices = new short[6];
            // Two triangles share the edge between vertices 1 and 2. Triangle (0,1,2) is
            // bottom-left, top-left, bottom-right, and triangle (2,1,3) is bottom-right, top-left,
            // top-right.
            indices[0] = 0;
            indices[1] = 1;
            indices[2] = 2;
            indices[3] = 2;
            indices[4] = 1;
            indices[5] = 3;
            indexBuffer = new IndexBuffer(device, IndexElementSize.SixteenBits, 6, BufferUsage.None);
            indexBuffer.SetData(indices);
            }

        // Draw the full-screen quad.
        public void Draw(Effect effect)
        {

            // Both buffers are rebound on every call because other drawing may have replaced the
            // device's buffers since construction.
            device.Indices = indexBuffer;

            device.SetVertexBuffer(vertexBuffer);
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
               // The arguments are base vertex 0, minimum index 0, 4 vertices used, start index 0
               // and 2 triangles.
               device.DrawIndexedPrimitives(
                    PrimitiveType.TriangleList, 0, 0,
                    4, 0, 2);
            }
        }
      public struct CustomVertex1 : IVertexType
   {
     
       public Vector3 vertexPosition;
       public Vector2 vertexTextureCoordinate;

       public CustomVertex1 (Vector3 pos, Vector2 texCoordinate)
       {
           vertexPosition = pos;
           vertexTextureCoordinate = texCoordinate;
       }

       VertexDeclaration IVertexType.VertexDeclaration
       {
           get
           {
               return VertexDeclaration;
           }
       }

        /// <summary>
        /// The texture coordinate starts at byte 12, right after the position's three floats, which
        /// matches the struct's field order.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
        (
            new VertexElement( 0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0 ),
            new VertexElement( sizeof(float) * 3, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0  )
        );
   }



    }
 
}
