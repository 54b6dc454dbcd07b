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
		/// The stream is disposed here once parsed, or when parsing fails, so callers must not reuse
		/// it.
		/// </summary>
		public IDisposable LoadResource( Stream stream, ResourceLoadData data )
		{
			SvgDocument svgDoc;
			using ( stream )
			{
				XDocument doc = XDocument.Load( stream );
				svgDoc = SvgDocument.FromXDocument( doc );
			}

			return new VectorDescriptionCollection( data.GraphicsDevice, svgDoc );
		}

		public IDisposable CreateDefaultResource( ResourceLoadData data )
		{
			throw new NotImplementedException();
		}
	}
}
