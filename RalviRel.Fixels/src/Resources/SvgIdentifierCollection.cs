/*
 * Maps identifier strings to SVG elements with ordinary Dictionary behaviour.
 */
using System.Collections.Generic;
using RalviRel.Fixels.Graphics;

namespace RalviRel.Fixels.Resources
{
	public class SvgIdentifierCollection : Dictionary<string, SvgElement>
	{
		public SvgIdentifierCollection() { }
	}
}
