/*
 * Loads shaders from XML that holds fragment and vertex source text, with an optional struct that
 * carries fragment and vertex declarations. LoadResource reads both elements. If the load data is
 * a ShaderResourceData, its declarations go to the shader; otherwise the shader is built with a
 * null vertex declaration.
 */
namespace RalviRel.Fixels.Resources
{
	using RalviRel.Algae.Graphics;
	using RalviRel.Algae.Resources;
	using System;
	using System.IO;
	using System.Xml.Linq;

	public struct ShaderResourceData
	{
		public FragmentDeclaration FragmentDeclaration;
		public VertexDeclaration VertexDeclaration;

		public ShaderResourceData(FragmentDeclaration fragmentDeclaration, VertexDeclaration vertexDeclaration)
		{
			FragmentDeclaration = fragmentDeclaration;
			VertexDeclaration = vertexDeclaration;
		}
	}

	public class ShaderResourceLoader : IResourceLoader
	{
		public Type ResourceType
		{
			get { return typeof(Shader); }
		}

		public IDisposable LoadResource(Stream stream, ResourceLoadData resourceLoadData)
		{
			XDocument doc = XDocument.Load(stream);

			// A missing fragment or vertex element makes Element return null, and reading Value on
			// it then throws.
			ShaderSource fragment = new ShaderSource(ShaderType.Fragment, doc.Root.Element("fragment").Value);
			ShaderSource vertex = new ShaderSource(ShaderType.Vertex, doc.Root.Element("vertex").Value);

			// A boxed ShaderResourceData passes the is test; data of any other type takes the else
			// branch.
			if (resourceLoadData.Data != null && resourceLoadData.Data is ShaderResourceData)
			{
				ShaderResourceData resource = (ShaderResourceData)resourceLoadData.Data;
				return new Shader(resourceLoadData.GraphicsDevice, resource.VertexDeclaration, resource.FragmentDeclaration, fragment, vertex);
			}
			else
			{
				return new Shader(resourceLoadData.GraphicsDevice, (VertexDeclaration)null, fragment, vertex);
			}
		}

		public IDisposable CreateDefaultResource(ResourceLoadData data)
		{
			return null;
		}
	}
}
