// Stand-in for the maker's RalviRel.Algae engine, written from the project's calls: shaders. Nothing
// is compiled; a shader keeps only its parameters and the last value set on each.
using System;
using System.Collections.Generic;

namespace RalviRel.Algae.Graphics
{
    public enum ShaderType
    {
        Vertex,
        Fragment
    }

    /// <summary>
    /// The text of one shader stage; nothing compiles it.
    /// </summary>
    public class ShaderSource
    {
        public ShaderSource(ShaderType type, string text)
        {
        }
    }

    /// <summary>
    /// A named shader parameter; it keeps the last value set.
    /// </summary>
    public class ShaderParameter
    {
        public object Value { get; private set; }

        public void SetValue(float value) { Value = value; }
        public void SetValue(Vector2 value) { Value = value; }
        public void SetValue(Vector4 value) { Value = value; }
        public void SetValue(Matrix value) { Value = value; }
        public void SetValue(Color value) { Value = value; }
    }

    public class Shader : IDisposable
    {
        public Dictionary<string, ShaderParameter> Parameters { get; private set; }

        public Shader(GraphicsDevice graphicsDevice, VertexDeclaration vertexDeclaration, FragmentDeclaration fragmentDeclaration, ShaderSource fragment, ShaderSource vertex)
        {
            Parameters = new Dictionary<string, ShaderParameter>();
        }

        public Shader(GraphicsDevice graphicsDevice, VertexDeclaration vertexDeclaration, ShaderSource fragment, ShaderSource vertex)
            : this(graphicsDevice, vertexDeclaration, null, fragment, vertex)
        {
        }

        /// <summary>
        /// Gets a parameter by name, made on first use.
        /// </summary>
        public ShaderParameter this[string name]
        {
            get
            {
                ShaderParameter parameter;
                if (!Parameters.TryGetValue(name, out parameter))
                {
                    parameter = new ShaderParameter();
                    Parameters.Add(name, parameter);
                }
                return parameter;
            }
        }

        public void Dispose()
        {
        }
    }
}
