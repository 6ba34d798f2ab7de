/*
 * Holds a door pad's geometry as a list of vertex positions and a list of three-int triangles,
 * plus a name, two counts and an Open flag, with no logic of its own.
 */
#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion
namespace FenriTro.Map
{
    public class doorPad
    {
        public string Name;
        public int vertexCount;
        public int indexCount;

        public bool Open;

        public List<Vector3> verticies;
        public List<Triangle> triangles;
        public class Triangle
        {
            public int i1;
            public int i2;
            public int i3;

            public Triangle(int i1, int i2, int i3)
            {
                this.i1 = i1;
                this.i2 = i2;
                this.i3 = i3;
            }

        }

        /// <summary>
        /// Both lists start empty, so callers can Add at once; vertexCount and indexCount are not
        /// kept in step with them here.
        /// </summary>
        public doorPad()
        {
            verticies = new List<Vector3>();
            triangles = new List<Triangle>();
        }
    }
}
