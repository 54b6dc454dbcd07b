/*
 * Tests how VectorDescriptionCollection turns SVG into named descriptions and how VectorRenderer
 * draws them. Parse wraps a body in an svg root over a fresh test game, and Vertices reads one
 * path's slice of the collection's shared vertex buffer. The cases cover draw order and tint, fill
 * inheritance, path commands and bounds, transform order and rejected input.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using RalviRel.Algae;
using RalviRel.Algae.Graphics;
using RalviRel.Fixels.Graphics;
using RalviRel.Fixels.Resources;
using RalviRel.Fixels.World;
using Xunit;

namespace RalviRel.Fixels.Tests
{
    public class VectorTests
    {
        static VectorDescriptionCollection Parse(string body)
        {
            Harness.NewFolder();
            var game = TestGame.Start();
            var document = SvgDocument.FromXDocument(XDocument.Parse("<svg xmlns=\"http://www.w3.org/2000/svg\">" + body + "</svg>"));
            return new VectorDescriptionCollection(game.GraphicsDevice, document);
        }

        static Vector2[] Vertices(VectorDescriptionCollection collection, PathInfo path)
        {
            var vertices = (QuadraticPathVertex[])collection.VertexBuffer.Data;
            // VertexStart and VertexEnd give a half-open range into the buffer that all paths
            // share.
            return vertices.Skip((int)path.VertexStart).Take((int)(path.VertexEnd - path.VertexStart)).Select(v => v.Position).ToArray();
        }

        static void AssertColor(float r, float g, float b, float alpha, object actual)
        {
            var color = (Color)actual;
            Assert.Equal(new[] { r, g, b, alpha }, new[] { color.R, color.G, color.B, color.Alpha }, (x, y) => Math.Abs(x - y) < 0.001f);
        }

        static string Style(string style)
        {
            // An empty style means no style attribute at all, so the fill must come from an
            // ancestor or the default.
            return style == "" ? "" : " style=\"" + style + "\"";
        }

        [Fact]
        public void LoadedArtDrawsEachPathInDepthAndPriorityOrderWithFillTimesTint()
        {
            Harness.NewFolder();
            var game = TestGame.Start();
            Harness.Write("Content/Art/Art.svg", "<svg xmlns=\"http://www.w3.org/2000/svg\">"
                + "<g id=\"a\" style=\"fill:#ff0000\"><path d=\"M10,10 L30,10 L30,50 Z\"/>"
                + "<g id=\"inner\" style=\"fill:#0000ff;fill-opacity:0.5\"><path d=\"M10,10 L20,10 L20,20 L10,20 Z\"/></g></g>"
                + "<g id=\"b\"><path d=\"M0,0 L8,0 L8,4 Z\" style=\"fill:#00ff00\"/></g></svg>");
            var collection = game.Resources.Load<VectorDescriptionCollection>("Art/Art.svg");
            Assert.Equal(new[] { "a", "b", "inner" }, collection.GetNames().OrderBy(n => n));
            var a = collection.GetDescription("a");
            // Every group with an id gets a description; a's 20 by 40 comes from its triangle over
            // x 10..30 and y 10..50, and a also holds the inner group's square.
            Assert.Equal(20.0f, a.Width, 3);
            Assert.Equal(40.0f, a.Height, 3);
            Assert.Equal(2, a.Paths.Length);

            var renderer = new Stage(game).RenderManager.GetRenderer<VectorRenderer>();
            var bLow = collection.GetDescription("b");
            bLow.Depth = 1.0f;
            bLow.Priority = 5;
            var bHigh = collection.GetDescription("b");
            bHigh.Depth = 1.0f;
            bHigh.Priority = 3;
            bHigh.Tint = new Color(1.0f, 0.5f, 1.0f);
            a.Depth = 2.0f;
            a.Tint = new Color(new Color(1.0f, 1.0f, 1.0f), 0.5f);
            renderer.AddDescription(a);
            renderer.AddDescription(bLow);
            renderer.AddDescription(bHigh);
            game.GraphicsDevice.BeginFrame();
            renderer.Render();

            // Draws follow ascending Depth, then ascending Priority: bHigh (depth 1, priority 3),
            // then bLow (1, 5), then a (2). Each fill is the path's fill times its description's
            // tint.
            var expected = new[] { bHigh, bLow, a }.SelectMany(d => d.Paths.Select(p => new { Path = p, Fill = p.Fill * d.Tint })).ToArray();
            var draws = game.GraphicsDevice.DrawCalls;
            Assert.Equal(expected.Length, draws.Count);
            for (int i = 0; i < draws.Count; i++)
            {
                Assert.Same(collection.BufferBinding, draws[i].Binding);
                Assert.Equal(expected[i].Path.IndexStart, draws[i].StartIndex);
                Assert.Equal(expected[i].Path.IndexCount, draws[i].IndexCount);
                var fill = expected[i].Fill;
                AssertColor(fill.R, fill.G, fill.B, fill.Alpha, draws[i].Parameters["vector_Fill"]);
            }
            Assert.Equal(new[] { 3, 3, 3, 6 }, draws.Select(d => d.IndexCount));
            // b's green (0,1,0) times the tint (1,0.5,1) gives (0,0.5,0); on the next line, the
            // inner square's blue at fill-opacity 0.5 times a's alpha 0.5 gives 0.25.
            AssertColor(0.0f, 0.5f, 0.0f, 1.0f, draws[0].Parameters["vector_Fill"]);
            AssertColor(0.0f, 0.0f, 1.0f, 0.25f, draws[3].Parameters["vector_Fill"]);
        }

        /// <summary>
        /// No style gives opaque black; an outer green is inherited; an inner #f00 overrides it;
        /// the path's own #336699 at half opacity gives 0.2, 0.4, 0.6, 0.5; fill:none gives
        /// transparent black despite the stroke.
        /// </summary>
        [Theory]
        [InlineData("", "", "", 0.0f, 0.0f, 0.0f, 1.0f)]
        [InlineData("fill:#00ff00", "", "", 0.0f, 1.0f, 0.0f, 1.0f)]
        [InlineData("fill:#00ff00", "fill:#f00", "", 1.0f, 0.0f, 0.0f, 1.0f)]
        [InlineData("fill:#00ff00", "", "fill:#336699;fill-opacity:0.5", 0.2f, 0.4f, 0.6f, 0.5f)]
        [InlineData("fill:#00ff00", "", "stroke:#000000;fill:none", 0.0f, 0.0f, 0.0f, 0.0f)]
        public void FillComesFromTheNearestAncestorOrIsBlack(string outer, string inner, string path, float r, float g, float b, float alpha)
        {
            var collection = Parse("<g id=\"outer\"" + Style(outer) + "><g id=\"inner\"" + Style(inner) + "><path d=\"M0,0 L1,0 L1,1 Z\"" + Style(path) + "/></g></g>");
            foreach (var name in new[] { "outer", "inner" })
            {
                AssertColor(r, g, b, alpha, collection.GetDescription(name).Paths.Single().Fill);
            }
        }

        /// <summary>
        /// Bounds are taken over the points the path passes through, including the starting move,
        /// and vertices are stored relative to the bounds' minimum corner. For M1,1 l2,0 0,2 z l1,0
        /// the bounds run from (1,1) to (3,3), z returns to (1,1), and l1,0 ends at (2,1), stored
        /// as (1,0); the extra pair after z in the last row changes nothing. Quadratic control
        /// points appear among the vertices (max y 4) but not in the bounds (height 0), and the
        /// cubic's vertices reach only y 3, the curve's own peak.
        /// </summary>
        [Theory]
        [InlineData("M0,0 L4,0 L4,2 Z", 4.0f, 2.0f, 2.0f, 4.0f, 2.0f)]
        [InlineData("M0,0 m1,1 l3,0 0,2 z", 4.0f, 3.0f, 3.0f, 4.0f, 3.0f)]
        [InlineData("M0,0 L2,0 m0,1 l1,1", 3.0f, 2.0f, 2.0f, 3.0f, 2.0f)]
        [InlineData("M0,0 Q2,4 4,0", 4.0f, 0.0f, 4.0f, 4.0f, 0.0f)]
        [InlineData("M0,0 l1,0 q1,4 3,0", 4.0f, 0.0f, 4.0f, 4.0f, 0.0f)]
        [InlineData("M0,0 C0,4 4,4 4,0", 4.0f, 0.0f, 3.0f, 4.0f, 0.0f)]
        [InlineData("M0,0 l1,0 c0,4 3,4 3,0", 4.0f, 0.0f, 3.0f, 4.0f, 0.0f)]
        [InlineData("M1,1 l2,0 0,2 z l1,0", 1.0f, 0.0f, 2.0f, 2.0f, 2.0f)]
        [InlineData("M1,1 l2,0 0,2 z 5,5 l1,0", 1.0f, 0.0f, 2.0f, 2.0f, 2.0f)]
        public void PathCommandsPlaceTheirPoints(string d, float lastX, float lastY, float maxY, float width, float height)
        {
            var collection = Parse("<g id=\"g\"><path d=\"" + d + "\"/></g>");
            var description = collection.GetDescription("g");
            var vertices = Vertices(collection, description.Paths.Single());
            Assert.Equal(lastX, vertices.Last().X, 3);
            Assert.Equal(lastY, vertices.Last().Y, 3);
            Assert.Equal(maxY, vertices.Max(v => v.Y), 3);
            Assert.Equal(width, description.Width, 3);
            Assert.Equal(height, description.Height, 3);
        }

        [Theory]
        [InlineData("<g id=\"g\" transform=\"rotate(90)\"><path d=\"M0,0 L4,0 L4,2 Z\"/></g>")]
        [InlineData("<g id=\"g\"><path transform=\"rotate(90)\" d=\"M0,0 L4,0 L4,2 Z\"/></g>")]
        public void RotatedShapeIsBoundedByAllItsCorners(string body)
        {
            // rotate(90) turns the 4 by 2 triangle into one 2 wide and 4 high, whether the
            // transform is on the group or on the path.
            var description = Parse(body).GetDescription("g");
            Assert.Equal(2.0f, description.Width, 3);
            Assert.Equal(4.0f, description.Height, 3);
        }

        /// <summary>
        /// The checked corner is the triangle's (1,1), and the rightmost transform applies first.
        /// translate(10,0) scale(2) gives (2,2), then (12,2), while scale(2) translate(10,0) gives
        /// (11,1), then (22,2). rotate(90,5,5) turns about (5,5), so (1,1) becomes (9,1).
        /// matrix(a,b,c,d,e,f) gives (a+c+e, b+d+f) = (9,12).
        /// </summary>
        [Theory]
        [InlineData("translate(10,0) scale(2)", 12.0f, 2.0f)]
        [InlineData("scale(2) translate(10,0)", 22.0f, 2.0f)]
        [InlineData("translate(5)", 6.0f, 1.0f)]
        [InlineData("scale(3,2)", 3.0f, 2.0f)]
        [InlineData("rotate(90, 5, 5)", 9.0f, 1.0f)]
        [InlineData("translate(3,0) rotate(90)", 2.0f, 1.0f)]
        [InlineData("matrix(1,2,3,4,5,6)", 9.0f, 12.0f)]
        public void TransformsComposeInWrittenOrder(string transform, float x, float y)
        {
            // In every row the untransformed M0,0 L1,1 path keeps the bounds' minimum at the
            // origin, so the corner keeps its transformed coordinates.
            var collection = Parse("<g id=\"g\"><path d=\"M0,0 L1,1\"/><g transform=\"" + transform + "\"><path d=\"M0,0 L1,0 L1,1 Z\"/></g></g>");
            var corner = Vertices(collection, collection.GetDescription("g").Paths[1])[2];
            Assert.Equal(x, corner.X, 3);
            Assert.Equal(y, corner.Y, 3);
        }

        /// <summary>
        /// H, skewX, translate with three numbers, rotate with two and matrix with five are all
        /// rejected.
        /// </summary>
        [Theory]
        [InlineData("M0,0 H5", "")]
        [InlineData("M0,0 L1,1", "skewX(10)")]
        [InlineData("M0,0 L1,1", "translate(1,2,3)")]
        [InlineData("M0,0 L1,1", "rotate(1,2)")]
        [InlineData("M0,0 L1,1", "matrix(1,0,0,1,0)")]
        public void UnsupportedCommandsAndTransformsThrow(string d, string transform)
        {
            string attribute = transform == "" ? "" : " transform=\"" + transform + "\"";
            Assert.Throws<ArgumentException>(() => Parse("<g id=\"g\"><path d=\"" + d + "\"" + attribute + "/></g>"));
        }
    }
}
