// Stand-in for the maker's RalviRel.Algae engine, written from the project's calls: vertex and index
// buffers. They keep the data given to them in memory.
using System;

namespace RalviRel.Algae.Graphics
{
    public enum VertexElementFormat
    {
        Vector2,
        Vector3
    }

    public struct VertexElement
    {
        public int Offset;
        public VertexElementFormat Format;

        public VertexElement(int offset, VertexElementFormat format, int index, string name)
        {
            Offset = offset;
            Format = format;
        }
    }

    /// <summary>
    /// The layout of one vertex.
    /// </summary>
    public class VertexDeclaration
    {
        public int VertexSize { get; private set; }

        public VertexDeclaration(params VertexElement[] elements)
        {
            foreach (VertexElement element in elements)
            {
                int size = element.Format == VertexElementFormat.Vector2 ? 8 : 12;
                VertexSize = Math.Max(VertexSize, element.Offset + size);
            }
        }
    }

    /// <summary>
    /// The outputs of a fragment shader.
    /// </summary>
    public class FragmentDeclaration
    {
    }

    /// <summary>
    /// A buffer on the device; it keeps the array last given to SetData.
    /// </summary>
    public abstract class GraphicsBuffer : IDisposable
    {
        public Array Data { get; private set; }

        protected GraphicsBuffer(GraphicsDevice graphicsDevice)
        {
        }

        public void SetData<T>(T[] data) where T : struct
        {
            Data = data;
        }

        public void Dispose()
        {
        }
    }

    public class VertexBuffer : GraphicsBuffer
    {
        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes)
            : base(graphicsDevice)
        {
        }
    }

    public class IndexBuffer : GraphicsBuffer
    {
        public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes)
            : base(graphicsDevice)
        {
        }
    }

    /// <summary>
    /// A vertex buffer, its layout and an index buffer, bound together for drawing.
    /// </summary>
    public class BufferBinding : IDisposable
    {
        public VertexBuffer VertexBuffer { get; private set; }
        public IndexBuffer IndexBuffer { get; private set; }

        public BufferBinding(GraphicsDevice graphicsDevice, VertexDeclaration vertexDeclaration, VertexBuffer vertexBuffer, IndexBuffer indexBuffer)
        {
            VertexBuffer = vertexBuffer;
            IndexBuffer = indexBuffer;
        }

        public void Dispose()
        {
        }
    }
}
