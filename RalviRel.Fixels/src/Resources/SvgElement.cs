/*
 * Base of an SVG tree read from XML. It holds fill, transform, parent link, id and element name,
 * along with a child array that subclasses fill. FromXElement reads the style, transform and id
 * attributes, and registers the id in the shared identifier collection when one is given.
 * ParseStyle turns fill and fill-opacity into a colour with alpha. ParseTransforms folds the
 * transform list into one matrix by multiplying each step onto the right, in the order written.
 */
namespace RalviRel.Fixels.Resources
{
	using RalviRel.Algae;
	using System;
	using System.Linq;
	using System.Text.RegularExpressions;
	using System.Xml.Linq;

	public abstract class SvgElement
	{
		public Color? Fill { get; set; }
		public Matrix Transform { get; set; }
		public SvgElement Parent { get; set; }
		public string Identifier { get; set; }
		public string Element { get; set; }

		/// <summary>
		/// Subclasses fill this array; GetElements returns a copy, so callers cannot replace
		/// entries in the stored array.
		/// </summary>
		protected SvgElement[] Elements { get; set; }

		public abstract SvgBounds GetBounds();

		public SvgElement[] GetElements()
		{
			return Elements.ToArray();
		}

		/// <summary>
		/// Filters children by their element's local name, such as path, with a case-sensitive
		/// match.
		/// </summary>
		public SvgElement[] GetElements(string element)
		{
			return Elements.Where(e => e.Element == element).ToArray();
		}

		public virtual void FromXElement(XElement element, SvgIdentifierCollection identifiers)
		{
			XAttribute styleAttribute = element.Attribute("style");

			if (styleAttribute != null)
			{
				ParseStyle(styleAttribute);
			}
			else
			{
				// Without a style attribute the fill is null rather than black; the black default
				// comes only from ParseStyle.
				Fill = null;
			}

			XAttribute transformAttribute = element.Attribute("transform");

			if (transformAttribute != null)
			{
				ParseTransforms(transformAttribute.Value);
			}
			else
			{
				// A missing transform resets to identity, so an element parsed twice keeps no
				// earlier transform.
				Transform = Matrix.Identity;
			}

			XAttribute idAttribute = element.Attribute("id");

			if (idAttribute != null)
			{
				// The id is kept on the element even when no collection is passed.
				Identifier = idAttribute.Value;

				if (identifiers != null)
				{
					identifiers.Add(Identifier, this);
				}
			}

			Element = element.Name.LocalName;
		}

		public void ParseStyle(XAttribute attribute)
		{
			// Only hex colours of three to six digits are read; named colours or rgb() give an
			// empty match and fall back to black. A fill of none leaves the shape unfilled, drawn
			// with no opacity.
			string fill = Regex.Match(attribute.Value, @"fill\s*:\s*#([0-9A-Fa-f]{3,6})").Groups[1].Value;
			// The number pattern takes a sign, decimals and an exponent, such as 0.5 or 5e-1.
			string fillOpacity = Regex.Match(attribute.Value, @"fill-opacity\s*:\s*([-+]?[0-9]*\.?[0-9]+([eE][-+]?[0-9]+)?)").Groups[1].Value;

			if (string.IsNullOrEmpty(fill))
			{
				fill = "000";
			}

			if (string.IsNullOrEmpty(fillOpacity))
			{
				fillOpacity = "1.0";
			}

			if (Regex.IsMatch(attribute.Value, @"fill\s*:\s*none"))
			{
				fillOpacity = "0";
			}

			// Opacity is parsed with the invariant culture, so a dot decimal reads the same under
			// any machine locale.
			Fill = new Color(Color.ParseCss(fill), float.Parse(fillOpacity, System.Globalization.CultureInfo.InvariantCulture));
		}

		private void ParseTransforms(string transforms)
		{
			// Each match is one function call, split into its name and the text in its
			// parentheses; translate(10,20) gives translate and 10,20. Text outside any call is
			// ignored.
			MatchCollection matchCollection = Regex.Matches(transforms, @"(\w+)\s*\((.+?)\)");
			Matrix matrix = Matrix.Identity;

			foreach (Match matchValue in matchCollection)
			{
				// Names are lowered, so Translate and translate both match.
				string operation = matchValue.Groups[1].Value.ToLowerInvariant();
				// Numbers are pulled out by pattern, so commas and spaces both work as separators.
				MatchCollection valueCollection = Regex.Matches(matchValue.Groups[2].Value, @"[-+]?[0-9]*\.?[0-9]+([eE][-+]?[0-9]+)?");

				if(operation == "matrix")
				{
					if(valueCollection.Count != 6)
					{
						throw new ArgumentException("Invalid matrix argument count.");
					}

					float[] values = new float[6];

					for (int i = 0; i < values.Length; i++)
					{
						values[i] = float.Parse(valueCollection[i].Groups[0].Value, System.Globalization.CultureInfo.InvariantCulture);
					}

					// SVG matrix(a,b,c,d,e,f) maps x to a*x+c*y+e and y to b*x+d*y+f; the rows
					// (a,c,0,e) and (b,d,0,f) follow that map and leave Z untouched.
					matrix *= new Matrix(values[0], values[2], 0, values[4],
					                     values[1], values[3], 0, values[5],
					                     0, 0, 1, 0,
					                     0, 0, 0, 1);
				}
				else if(operation == "translate")
				{
					float tx, ty;

					// A single translate value moves along x only.
					if (valueCollection.Count == 1)
					{
						tx = float.Parse(valueCollection[0].Groups[0].Value, System.Globalization.CultureInfo.InvariantCulture);
						ty = 0.0f;
					}
					else if (valueCollection.Count == 2)
					{
						tx = float.Parse(valueCollection[0].Groups[0].Value, System.Globalization.CultureInfo.InvariantCulture);
						ty = float.Parse(valueCollection[1].Groups[0].Value, System.Globalization.CultureInfo.InvariantCulture);
					}
					else
					{
						throw new ArgumentException("Invalid translation matrix argument count.");
					}

					matrix *= Matrix.Translation(new Vector3(tx, ty, 0));
				}
				else if(operation == "scale")
				{
					float sx, sy;

					if (valueCollection.Count == 1)
					{
						// A single scale value applies to both axes.
						sx = sy = float.Parse(valueCollection[0].Groups[0].Value, System.Globalization.CultureInfo.InvariantCulture);
					}
					else if (valueCollection.Count == 2)
					{
						sx = float.Parse(valueCollection[0].Groups[0].Value, System.Globalization.CultureInfo.InvariantCulture);
						sy = float.Parse(valueCollection[1].Groups[0].Value, System.Globalization.CultureInfo.InvariantCulture);
					}
					else
					{
						throw new ArgumentException("Invalid scaling matrix argument count.");
					}

					matrix *= Matrix.Scale(new Vector3(sx, sy, 1));
				}
				else if (operation == "rotate")
				{
					float angle, cx, cy;

					// rotate takes one or three values; any other count, two included, throws.
					if (valueCollection.Count == 1)
					{
						angle = float.Parse(valueCollection[0].Groups[0].Value, System.Globalization.CultureInfo.InvariantCulture);
						cx = 0.0f;
						cy = 0.0f;
					}
					else if(valueCollection.Count == 3)
					{
						angle = float.Parse(valueCollection[0].Groups[0].Value, System.Globalization.CultureInfo.InvariantCulture);
						cx = float.Parse(valueCollection[1].Groups[0].Value, System.Globalization.CultureInfo.InvariantCulture);
						cy = float.Parse(valueCollection[2].Groups[0].Value, System.Globalization.CultureInfo.InvariantCulture);
					}
					else
					{
						throw new ArgumentException("Invalid rotation matrix argument count.");
					}

					// Rotation about (cx,cy) is built as translate to the centre, rotate,
					// translate back; degrees become radians, so 90 gives about 1.5708.
					matrix *= Matrix.Translation(new Vector3(cx, cy, 0)) * Matrix.Rotation(Vector3.UnitZ, angle * ((float)Math.PI / 180.0f)) *
						Matrix.Translation(new Vector3(-cx, -cy, 0));
				}
				else
				{
					// Any other name, such as skewX, throws and stops the whole parse.
					throw new ArgumentException("Invalid or unsupported matrix operation.");
				}
			}

			Transform = matrix;
		}
	}
}
