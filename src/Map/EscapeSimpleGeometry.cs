/*
 * Reads collision meshes from a plain text file into lists of vertices and triangles. LoadModel
 * first drops empty lines and lines starting with "//". It then reads block after block, each
 * holding a name line, a "vertexCount,triangleCount" line, that many "x y z" lines and that many
 * "i1 i2 i3" lines. Each mesh is appended to geomtries. A static helper tests a ray against one
 * triangle and returns the distance along the ray.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
namespace FenriTro.Map
{
    public class EscapeSimpleGeometry
    {
        public class EscapeSimpleGeometryMesh
        {
            public string Name;
            public int vertexCount;
            /// <summary>
            /// Counts triangle lines, not single indices.
            /// </summary>
            public int indexCount;
            public List<Vector3> verticies = new List<Vector3>();
            public List<Triangle> triangles = new List<Triangle>();
            public class Triangle 
            {
                /// <summary>
                /// Zero-based positions into verticies, exactly as read from the file. They are not
                /// range-checked.
                /// </summary>
                public int i1, i2, i3;
                public Triangle(int i1, int i2, int i3)
                {
                    this.i1 = i1;
                    this.i2 = i2;
                    this.i3 = i3;
                }
            }
            public bool bActive = true;
        }
        public List<EscapeSimpleGeometryMesh> geomtries = new List<EscapeSimpleGeometryMesh>();
        public EscapeSimpleGeometry()
        {
        }
        public void LoadModel(string filePath)
        {
            List<string> Lines = new List<string>();
            StreamReader sr = new StreamReader(filePath);
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                // Only truly empty lines are dropped. A line of spaces is kept and fails to parse
                // if it lands where numbers are expected.
                if (line != "")
                {
                    if (!line.StartsWith("//"))
                    {
                        Lines.Add(line);
                    }
                }
            }
            sr.Close();
            int i = 0;
            while (i < Lines.Count)
            {
                EscapeSimpleGeometryMesh geomtry = new EscapeSimpleGeometryMesh();
                geomtry.Name = Lines[i];
                // If a block is shorter than its counts promise, Lines[...] throws
                // ArgumentOutOfRangeException. A non-number makes int.Parse or float.Parse throw
                // FormatException. Meshes read before either failure remain in geomtries.
                string counts = Lines[i + 1];
                string[] countsSplit = counts.Split(new char[] { ',' });
                geomtry.vertexCount = int.Parse(countsSplit[0]);
                geomtry.indexCount = int.Parse(countsSplit[1]);
                for (int v = 0; v < geomtry.vertexCount; v++)
                {
                    string vertex = Lines[i + 2 + v];
                    // Values must be separated by exactly one space, since a double space yields
                    // an empty field that fails to parse. float.Parse uses the current culture's
                    // decimal separator.
                    string[] vertexSplit = vertex.Split(new char[] { ' ' });
                    geomtry.verticies.Add(new Vector3(float.Parse(vertexSplit[0]), float.Parse(vertexSplit[1]), float.Parse(vertexSplit[2])));
                }
                for (int t = 0; t < geomtry.indexCount; t++)
                {
                    string triangle = Lines[i + 2 + geomtry.vertexCount + t];
                    string[] triangleSplit = triangle.Split(new char[] { ' ' });
                    geomtry.triangles.Add(new EscapeSimpleGeometryMesh.Triangle(
                        int.Parse(triangleSplit[0]),
                        int.Parse(triangleSplit[1]),
                        int.Parse(triangleSplit[2])));
                }
                // For example, the name "wall", then "4,2", four vertex lines and two triangle
                // lines put the next block at i + 2 + 4 + 2 = i + 8.
                i = i + 2 + geomtry.vertexCount + geomtry.indexCount;
                geomtries.Add(geomtry);
            }
        }
        /// <summary>
        /// result is the ray parameter at the hit, so it equals world distance only when
        /// ray.Direction has unit length.
        /// </summary>
        public static void RayIntersectsTriangle(ref Ray ray, ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3, out float? result)
        {
            Vector3 edge1, edge2;
            Vector3.Subtract(ref vertex2, ref vertex1, out edge1);
            Vector3.Subtract(ref vertex3, ref vertex1, out edge2);

            Vector3 directionCrossEdge2;
            Vector3.Cross(ref ray.Direction, ref edge2, out directionCrossEdge2);

            float determinant;
            Vector3.Dot(ref edge1, ref directionCrossEdge2, out determinant);

            // A determinant near zero means the ray runs parallel to the triangle's plane, so
            // there is no single hit.
            if (determinant > -float.Epsilon && determinant < float.Epsilon)
            {
                result = null;
                return;
            }

            float inverseDeterminant = 1.0f / determinant;

            Vector3 distanceFromV1;
            Vector3.Subtract(ref ray.Position, ref vertex1, out distanceFromV1);

            float triangleU;
            Vector3.Dot(ref distanceFromV1, ref directionCrossEdge2, out triangleU);
            triangleU *= inverseDeterminant;

            // triangleU and triangleV are the barycentric weights of vertex2 and vertex3. A hit
            // needs both to be at least 0 and their sum to be at most 1.
            if (triangleU < 0 || triangleU > 1)
            {
                result = null;
                return;
            }

            Vector3 distanceCrossEdge1;
            Vector3.Cross(ref distanceFromV1, ref edge1, out distanceCrossEdge1);

            float triangleV;
            Vector3.Dot(ref ray.Direction, ref distanceCrossEdge1, out triangleV);
            triangleV *= inverseDeterminant;
            if (triangleV < 0 || triangleU + triangleV > 1)
            {
                result = null;
                return;
            }
            float rayDistance;
            Vector3.Dot(ref edge2, ref distanceCrossEdge1, out rayDistance);
            rayDistance *= inverseDeterminant;
            // A negative distance means the triangle lies behind the ray's origin. For example, a
            // ray from (0, 0, -5) along (0, 0, 1) against (0, 0, 0), (1, 0, 0), (0, 1, 0) gives a
            // determinant of -1, u and v of 0, and a distance of 5, hitting the first vertex.
            if (rayDistance < 0)
            {
                result = null;
                return;
            }

            result = rayDistance;
        }
    }
}
