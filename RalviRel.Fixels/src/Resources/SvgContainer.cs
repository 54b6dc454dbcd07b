/*
 * Builds an SVG group from XML by recursion: a child named path becomes an SvgPath, and any other
 * child becomes a nested container. Each child gets its parent set before it parses. The bounds
 * are the union of the children's bounds, mapped through the container's own transform.
 */
namespace RalviRel.Fixels.Resources
{
	using RalviRel.Algae;
	using System.Linq;
	using System.Xml.Linq;

	public class SvgContainer : SvgElement
	{
		public override SvgBounds GetBounds()
		{
			// With no children the loop is skipped, and the Invalid bounds themselves are
			// transformed.
			SvgBounds bounds = SvgBounds.Invalid;

			foreach (SvgElement element in Elements)
			{
				bounds = bounds.Expand(element.GetBounds());
			}

			return bounds.Transform(Transform);
		}

		public override void FromXElement(XElement element, SvgIdentifierCollection identifiers)
		{
			var childElements = element.Elements();
			Elements = new SvgElement[childElements.Count()];
			int i = 0;

			foreach (XElement childElement in childElements)
			{
				SvgElement childSvgElement;

				if (childElement.Name.LocalName == "path")
				{
					SvgPath path = new SvgPath();

					path.Parent = this;
					path.FromXElement(childElement, identifiers);
					childSvgElement = path;
				}
				else
				{
					SvgContainer container = new SvgContainer();

					container.Parent = this;
					container.FromXElement(childElement, identifiers);
					childSvgElement = container;
				}

				Elements[i++] = childSvgElement;
			}

			// The base call runs after the children, so this element's id is registered after its
			// descendants' ids.
			base.FromXElement(element, identifiers);
		}
	}
}
