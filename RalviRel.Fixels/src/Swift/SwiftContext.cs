/*
 * Holds the drawing state for a tree of UI elements: device, font, root, projection and the
 * focused element. Draw walks the tree from the root, starting from an identity matrix.
 * DrawElement writes an element's text through a font printer, using the context projection and
 * the given transform as view. Dispose releases the printer.
 */
namespace RalviRel.Fixels.Swift
{
	using RalviRel.Algae;
	using RalviRel.Algae.Graphics;
	using System;

	public class SwiftContext : IDisposable
	{
		private FontPrinter fontPrinter;

		public GraphicsDevice GraphicsDevice { get; private set; }
		public Font Font { get; set; }
		public Element Root { get; set; }
		public Element Focus { get { return focus; } }

		public Matrix Projection { get; set; }

		private Element focus;

		public SwiftContext(GraphicsDevice graphicsDevice)
		{
			GraphicsDevice = graphicsDevice;
			fontPrinter = new FontPrinter(GraphicsDevice);
		}

		/// <summary>
		/// Focus events fire only on a change: the old element is deselected before the new one is
		/// selected, and passing null clears focus.
		/// </summary>
		public void SetFocus(Element element)
		{
			if (element != focus)
			{
				if (focus != null)
				{
					focus.OnDeselected();
				}

				if (element != null)
				{
					element.OnSelected();
				}

				focus = element;
			}
		}

		public void DrawElement(Matrix transform, Element element)
		{
			fontPrinter.SetProjection(Projection);
			fontPrinter.SetView(transform);
			fontPrinter.Write(Font, Vector2.Zero, 1.0f, element.Color, element.Text);
		}

		public void Draw()
		{
			Draw(Matrix.Identity, Root);
		}

		/// <summary>
		/// Draws the element, then each child in turn down the tree, with parent * Local.
		/// </summary>
		private void Draw(Matrix parent, Element element)
		{
			element.Draw(parent, this);

			// Each child receives its parent's matrix times this element's local matrix, while the
			// element itself is drawn with the parent's matrix.
			foreach (Element childElement in element.Elements)
			{
				Draw(parent * element.Transform.Local, childElement);
			}
		}

		public void Dispose()
		{
			fontPrinter.Dispose();
		}
	}
}
