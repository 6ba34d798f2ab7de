/*
 * Tests EscapeSimpleGeometry: LoadModel is given temporary text files of named blocks, each a
 * vertex count and triangle count followed by that many lines, and RayIntersectsTriangle is
 * checked for a hit in front of the ray, a triangle behind it and a ray beside it.
 */
using System;
using System.IO;
using FenriTro.Map;
using Microsoft.Xna.Framework;
using Xunit;

namespace FenriTro.Tests
{
    public class GeometryTests
    {
        static string write(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void LoadModelReadsEachBlockAndSkipsCommentsAndEmptyLines()
        {
            EscapeSimpleGeometry geometry = new EscapeSimpleGeometry();
            // Expected reading: "hatch" declares 4 vertices and 2 triangles, so its third vertex
            // is "1 0 1" and its second triangle "0 2 3" gives i3 = 3; the blank line and the "//"
            // lines are not counted.
            geometry.LoadModel(write("// pads\ngate1\n3,1\n0 0 0\n\n1 0 0\n0 0 1\n0 1 2\nhatch\n4,2\n0 0 0\n1 0 0\n1 0 1\n0 0 1\n// two\n0 1 2\n0 2 3\n"));
            Assert.Equal(2, geometry.geomtries.Count);
            Assert.Equal("hatch", geometry.geomtries[1].Name);
            Assert.Equal(new Vector3(1, 0, 1), geometry.geomtries[1].verticies[2]);
            Assert.Equal(3, geometry.geomtries[1].triangles[1].i3);
        }

        [Fact]
        public void LoadModelThrowsOnABlockShorterThanItsCounts()
        {
            EscapeSimpleGeometry geometry = new EscapeSimpleGeometry();
            // The counts promise three vertices and one triangle but only two vertex lines follow.
            Assert.Throws<ArgumentOutOfRangeException>(() => geometry.LoadModel(write("gate1\n3,1\n0 0 0\n1 0 0\n")));
        }

        [Fact]
        public void RayMeetsATriangleInFrontOnlyAtItsRayParameter()
        {
            Vector3 a = new Vector3(-10, 0, -10), b = new Vector3(10, 0, -10), c = new Vector3(0, 0, 10);
            Ray down = new Ray(new Vector3(0, 50, 0), new Vector3(0, -2, 0));
            float? hit;
            EscapeSimpleGeometry.RayIntersectsTriangle(ref down, ref a, ref b, ref c, out hit);
            // The direction has length 2, so the plane y = 0, which is 50 units below the origin,
            // is reached at ray parameter 50 / 2 = 25.
            Assert.Equal(25f, hit);
            Ray up = new Ray(new Vector3(0, 50, 0), Vector3.Up);
            EscapeSimpleGeometry.RayIntersectsTriangle(ref up, ref a, ref b, ref c, out hit);
            Assert.Null(hit);
            Ray beside = new Ray(new Vector3(30, 50, 0), Vector3.Down);
            EscapeSimpleGeometry.RayIntersectsTriangle(ref beside, ref a, ref b, ref c, out hit);
            // x = 30 lies outside the triangle's x range of -10 to 10.
            Assert.Null(hit);
        }
    }
}
