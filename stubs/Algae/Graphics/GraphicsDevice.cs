// Stand-in for the maker's RalviRel.Algae engine, written from the project's calls: the graphics
// device. It draws nothing; it keeps the current frame's draw calls and text so that what was drawn
// can be read back and printed.
using System;
using System.Collections.Generic;
using System.Linq;
using RalviRel.Algae.Platform;

namespace RalviRel.Algae.Graphics
{
    public enum PrimitiveType
    {
        TriangleList
    }

    public enum IndexElementSize
    {
        ThirtyTwoBits
    }

    public enum BufferFunction
    {
        Less,
        LessEqual,
        Always
    }

    public enum BlendState
    {
        Default,
        Alpha
    }

    public enum ColorState
    {
        Default
    }

    public enum RenderState
    {
        Default,
        CullClockwise
    }

    public enum StencilState
    {
        Default
    }

    public class DepthState
    {
        public BufferFunction Function { get; set; }
        public bool IsSortingEnabled { get; set; }
        public bool IsWriteEnabled { get; set; }

        public static readonly DepthState Default = new DepthState { Function = BufferFunction.Less, IsWriteEnabled = true };
        public static readonly DepthState TwoDimensional = new DepthState { Function = BufferFunction.Always };
        public static readonly DepthState ThreeDimensional = new DepthState { Function = BufferFunction.LessEqual, IsWriteEnabled = true };
    }

    /// <summary>
    /// One indexed draw: the shader and buffers bound, the range of indices, and the shader's
    /// parameter values at the time of the draw.
    /// </summary>
    public class DrawCall
    {
        public Shader Shader { get; set; }
        public BufferBinding Binding { get; set; }
        public int StartIndex { get; set; }
        public int IndexCount { get; set; }
        public Dictionary<string, object> Parameters { get; set; }
    }

    /// <summary>
    /// One piece of text written with a FontPrinter.
    /// </summary>
    public class TextCall
    {
        public Matrix Projection { get; set; }
        public Matrix View { get; set; }
        public string Text { get; set; }
    }

    public class GraphicsDevice
    {
        private Shader shader;
        private BufferBinding binding;

        public Display Display { get; private set; }
        public DepthState DepthState { get; set; }
        public BlendState BlendState { get; set; }
        public ColorState ColorState { get; set; }
        public RenderState RenderState { get; set; }
        public StencilState StencilState { get; set; }

        /// <summary>
        /// The draw calls of the current frame.
        /// </summary>
        public List<DrawCall> DrawCalls { get; private set; }

        /// <summary>
        /// The text written in the current frame.
        /// </summary>
        public List<TextCall> TextCalls { get; private set; }

        public GraphicsDevice(Display display)
        {
            Display = display;
            DepthState = DepthState.Default;
            DrawCalls = new List<DrawCall>();
            TextCalls = new List<TextCall>();
        }

        /// <summary>
        /// Forgets the previous frame's draw calls and text.
        /// </summary>
        public void BeginFrame()
        {
            DrawCalls.Clear();
            TextCalls.Clear();
        }

        public void Clear(Color color)
        {
        }

        public void BindShader(Shader shader)
        {
            this.shader = shader;
        }

        public void BindBufferBinding(BufferBinding binding)
        {
            this.binding = binding;
        }

        /// <summary>
        /// Draws the whole bound index buffer.
        /// </summary>
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, IndexElementSize indexElementSize)
        {
            DrawIndexedPrimitives(primitiveType, indexElementSize, 0, binding.IndexBuffer.Data.Length);
        }

        /// <summary>
        /// Draws a range of the bound index buffer.
        /// </summary>
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, IndexElementSize indexElementSize, int startIndex, int indexCount)
        {
            DrawCalls.Add(new DrawCall
            {
                Shader = shader,
                Binding = binding,
                StartIndex = startIndex,
                IndexCount = indexCount,
                Parameters = shader.Parameters.ToDictionary(p => p.Key, p => p.Value.Value)
            });
        }

        /// <summary>
        /// Sums up the frame: the draws and triangles of each shader, and the text written.
        /// </summary>
        public string Describe()
        {
            var draws = DrawCalls.GroupBy(d => d.Shader).Select(g => string.Format("{0}: {1} draws, {2} triangles",
                Resources.ResourceManager.GetPath(g.Key), g.Count(), g.Sum(d => d.IndexCount / 3)));
            var text = TextCalls.Select(t => string.Format("text \"{0}\"", t.Text));
            return string.Join("; ", draws.Concat(text));
        }
    }
}
