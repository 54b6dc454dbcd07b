using System;
using System.Xml.Linq;
using RalviRel.Fixels.Graphics;
using RalviRel.Algae.Resources;
using System.IO;

namespace RalviRel.Fixels.Resources
{
	public class VectorDescriptionCollectionResourceLoader : IResourceLoader
	{
		public Type ResourceType { get { return typeof( VectorDescriptionCollection ); } }

		/// <summary>
		/// The stream is disposed here once parsed, so callers must not reuse it.
		/// </summary>
		public IDisposable LoadResource( Stream stream, ResourceLoadData data )
		{
			XDocument doc = XDocument.Load( stream );
			SvgDocument svgDoc = SvgDocument.FromXDocument( doc );
			stream.Dispose();

			return new VectorDescriptionCollection( data.GraphicsDevice, svgDoc );
		}

		public IDisposable CreateDefaultResource( ResourceLoadData data )
		{
			throw new NotImplementedException();
		}
	}
}
