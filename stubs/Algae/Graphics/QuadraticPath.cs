// Stand-in for the maker's RalviRel.Algae engine, written from the project's calls: a small path
// builder that turns filled paths into triangles, with curves marked for a quadratic curve shader.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace RalviRel.Algae.Graphics
{
    /// <summary>
    /// A path vertex: its position and its coordinates on a quadratic curve.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct QuadraticPathVertex
    {
        public Vector2 Position;
        public Vector2 Curve;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector2, 0, "path_Position"),
            new VertexElement(8, VertexElementFormat.Vector2, 1, "path_Curve"));
    }

    /// <summary>
    /// No user data on the vertices.
    /// </summary>
    public class QuadraticEmptyUserdata
    {
    }

    /// <summary>
    /// Makes a vertex of the builder's type.
    /// </summary>
    public interface IQuadraticPathVertexFormatter<TVertex, TUserdata>
    {
        TVertex Format(Vector2 position, Vector2 curve, TUserdata userdata);
    }

    public class QuadraticPathVertexDeclFormatter : IQuadraticPathVertexFormatter<QuadraticPathVertex, QuadraticEmptyUserdata>
    {
        public QuadraticPathVertex Format(Vector2 position, Vector2 curve, QuadraticEmptyUserdata userdata)
        {
            return new QuadraticPathVertex { Position = position, Curve = curve };
        }
    }

    /// <summary>
    /// Fills each subpath as a fan of triangles from its first point, and adds one triangle for each
    /// quadratic curve with curve coordinates (0,0), (1/2,0) and (1,1).
    /// </summary>
    public class QuadraticPathBuilder<TVertex, TUserdata> where TVertex : struct
    {
        private static readonly Vector2 Inside = new Vector2(0.0f, 1.0f);

        private GraphicsDevice graphicsDevice;
        private IQuadraticPathVertexFormatter<TVertex, TUserdata> formatter;
        private TUserdata userdata;
        private List<TVertex> vertices = new List<TVertex>();
        private List<uint> indices = new List<uint>();
        private int first = -1;
        private int previous = -1;
        private Vector2 current;

        public int CurrentVerticesCount
        {
            get { return vertices.Count; }
        }

        public int CurrentIndicesCount
        {
            get { return indices.Count; }
        }

        public QuadraticPathBuilder(GraphicsDevice graphicsDevice, IQuadraticPathVertexFormatter<TVertex, TUserdata> formatter, TUserdata userdata)
        {
            this.graphicsDevice = graphicsDevice;
            this.formatter = formatter;
            this.userdata = userdata;
        }

        private uint AddVertex(Vector2 position, Vector2 curve)
        {
            vertices.Add(formatter.Format(position, curve, userdata));
            return (uint)(vertices.Count - 1);
        }

        /// <summary>
        /// Starts a new subpath.
        /// </summary>
        public void MoveTo(Vector2 point)
        {
            first = (int)AddVertex(point, Inside);
            previous = -1;
            current = point;
        }

        public void LineTo(Vector2 point)
        {
            if (first < 0)
            {
                MoveTo(current);
            }

            int index = (int)AddVertex(point, Inside);
            if (previous >= 0)
            {
                indices.Add((uint)first);
                indices.Add((uint)previous);
                indices.Add((uint)index);
            }
            previous = index;
            current = point;
        }

        /// <summary>
        /// A quadratic curve to end, bent toward control.
        /// </summary>
        public void CurveTo(Vector2 end, Vector2 control)
        {
            indices.Add(AddVertex(current, new Vector2(0.0f, 0.0f)));
            indices.Add(AddVertex(control, new Vector2(0.5f, 0.0f)));
            indices.Add(AddVertex(end, new Vector2(1.0f, 1.0f)));
            LineTo(end);
        }

        /// <summary>
        /// A cubic curve to end, estimated by two quadratic curves split at its middle.
        /// </summary>
        public void EstimateCubicTo(Vector2 end, Vector2 control1, Vector2 control2)
        {
            Vector2 start = current;
            Vector2 a = Vector2.Lerp(start, control1, 0.5f);
            Vector2 b = Vector2.Lerp(control1, control2, 0.5f);
            Vector2 c = Vector2.Lerp(control2, end, 0.5f);
            Vector2 ab = Vector2.Lerp(a, b, 0.5f);
            Vector2 bc = Vector2.Lerp(b, c, 0.5f);
            Vector2 middle = Vector2.Lerp(ab, bc, 0.5f);

            CurveTo(middle, ((a + ab) * 3.0f - start - middle) * 0.25f);
            CurveTo(end, ((bc + c) * 3.0f - middle - end) * 0.25f);
        }

        public void Build(out VertexBuffer vertexBuffer, out IndexBuffer indexBuffer)
        {
            vertexBuffer = new VertexBuffer(graphicsDevice, Marshal.SizeOf(typeof(TVertex)) * vertices.Count);
            vertexBuffer.SetData(vertices.ToArray());
            indexBuffer = new IndexBuffer(graphicsDevice, indices.Count * 4);
            indexBuffer.SetData(indices.ToArray());
        }
    }
}
