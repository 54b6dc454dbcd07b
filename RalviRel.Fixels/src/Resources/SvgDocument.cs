namespace RalviRel.Fixels.Resources
{
	using System.Linq;
	using System.Xml.Linq;

	/// <summary>
	/// The root of a parsed SVG file. It keeps every element that has an id in its own identifier
	/// collection.
	/// </summary>
	public class SvgDocument : SvgContainer
	{
		private SvgIdentifierCollection identifiers = new SvgIdentifierCollection();

		public static SvgDocument FromXDocument(XDocument document)
		{
			SvgDocument svgDocument = new SvgDocument();
			svgDocument.FromXElement(document.Root, svgDocument.identifiers);
			return svgDocument;
		}

		/// <summary>
		/// Every element of that name with an id, at any depth, in the order they were registered.
		/// </summary>
		public new SvgElement[] GetElements(string element)
		{
			return identifiers.Values.Where(e => e.Element == element).ToArray();
		}
	}
}
