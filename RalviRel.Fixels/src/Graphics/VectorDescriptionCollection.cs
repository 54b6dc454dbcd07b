/*
 * Builds vector art from an SVG document. Each g container becomes a named VectorDescription, and
 * the paths of every container are fed into one shared quadratic path builder. As a result, every
 * description indexes into a single vertex buffer and index buffer pair. ContainerToPaths recurses
 * through nested containers, composes their transforms, and turns each path's commands into
 * builder calls. It records each path's vertex range, index range and fill colour. GetDescription
 * hands out a fresh description built from the stored paths, and Dispose releases the shared
 * buffers and their binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalviRel.Algae;
using RalviRel.Algae.Graphics;
using RalviRel.Fixels.Resources;

namespace RalviRel.Fixels.Graphics
{
	public class VectorDescriptionCollection : IDisposable
	{
		/// <summary>
		/// Keyed by container Identifier. Dictionary.Add throws if two containers share an
		/// identifier.
		/// </summary>
		Dictionary<string, VectorDescription> vectorDescriptions = new Dictionary<string, VectorDescription>();

		public IndexBuffer IndexBuffer { get; private set; }
		public VertexBuffer VertexBuffer { get; private set; }
		public BufferBinding BufferBinding { get; private set; }
		public GraphicsDevice GraphicsDevice { get; private set; }

		public VectorDescriptionCollection(GraphicsDevice graphicsDevice, SvgDocument document)
		{
			var builder = new QuadraticPathBuilder<QuadraticPathVertex, QuadraticEmptyUserdata>(graphicsDevice, new QuadraticPathVertexDeclFormatter(), null);
			// Elements that are not SvgContainer are dropped by the as/null filter.
			var groups = document.GetElements("g").Select(g => g as SvgContainer).Where(g => g != null).ToArray();
			foreach (var container in groups) {
				var bounds = container.GetBounds();
				var paths = new List<PathInfo>();
				// Subtracting the bounds' top-left corner moves each group to the origin. For
				// example, with Left 10 and Top 20, the point (10,20) lands at (0,0).
				ContainerToPaths(container, Matrix.Translation(new Vector3(-bounds.Left, -bounds.Top, 0.0f)), paths, builder);
				VectorDescription description = new VectorDescription(graphicsDevice);
				description.Paths = paths.ToArray();
				description.Collection = this;
				description.Width = bounds.Width;
				description.Height = bounds.Height;
				description.World = Matrix.Identity;
				vectorDescriptions.Add(container.Identifier, description);
			}

			VertexBuffer vertexBuffer;
			IndexBuffer indexBuffer;
			// Build runs only after every group's paths are added, because each PathInfo range is
			// an offset into this one shared buffer pair.
			builder.Build(out vertexBuffer, out indexBuffer);
			BufferBinding = new BufferBinding(graphicsDevice, QuadraticPathVertex.VertexDeclaration, vertexBuffer, indexBuffer);
			this.VertexBuffer = vertexBuffer;
			this.IndexBuffer = indexBuffer;

			this.GraphicsDevice = graphicsDevice;
		}

		public VectorDescription GetDescription(string name)
		{
			if (vectorDescriptions.ContainsKey(name)) {
				// The paths array is cloned, so replacing entries in the returned array leaves the
				// stored description unchanged.
				return new VectorDescription(this.GraphicsDevice) {
					Paths = (PathInfo[])vectorDescriptions[name].Paths.Clone(),
					Collection = this,
					World = Matrix.Identity,
					Width = vectorDescriptions[name].Width,
					Height = vectorDescriptions[name].Height
				};
			} else {
				// An unknown name gets an empty description with no paths, and Width, Height and
				// World are left unset.
				return new VectorDescription(this.GraphicsDevice) {
					Paths = new PathInfo[0],
					Collection = this
				};
			}
		}

		public string[] GetNames()
		{
			return vectorDescriptions.Keys.ToArray();
		}

		/// <summary>
		/// Appends one PathInfo per path found under node, depth first. Child containers are
		/// handled by recursion with the combined transform.
		/// </summary>
		static void ContainerToPaths(SvgElement node, Matrix parentTransform, List<PathInfo> componentsList, QuadraticPathBuilder<QuadraticPathVertex, QuadraticEmptyUserdata> pathBuilder)
		{
			var children = node.GetElements();
			var transform = parentTransform * node.Transform;
		
			foreach (var child in children) {
				if (child is SvgContainer) {
					ContainerToPaths(child, transform, componentsList, pathBuilder);
					continue;
				}

				var path = child as SvgPath;
				Vector2 last = Vector2.Zero;
				Vector2 start = Vector2.Zero;
				// Points are transformed for output, but last stays in untransformed path space so
				// relative commands add to raw coordinates. A close takes last back to start, the
				// first point of the subpath.
				var localTransform = transform * path.Transform;
				PathInfo component = new PathInfo();
				// Both counters are read before any command is emitted, so the recorded range
				// covers only this path's output.
				component.VertexStart = (uint)pathBuilder.CurrentVerticesCount;
				component.IndexStart = pathBuilder.CurrentIndicesCount;

				for (int i = 0; i < path.Commands.Length; i++) {
					// End takes last back to the subpath start before any arguments are read.
					if (path.Commands[i].Command == SvgPathCommandType.End) {
						last = start;
					}
					// j advances by the number of points the command consumes. A cubic with six
					// points therefore emits two curves, and a quadratic with four points emits
					// two quadratics.
					for (int j = 0; j < path.Commands[i].Arguments.Length; ) {
						switch (path.Commands[i].Command) {
							case SvgPathCommandType.AbsoluteMoveTo:
								var absMoveTo = Vector2.Transform(path.Commands[i].Arguments[j], localTransform);
								// Only the first point of a move starts a new subpath; later
								// points in the same command become line segments, as in SVG.
								if (j == 0) {
									pathBuilder.MoveTo(absMoveTo);
									start = path.Commands[i].Arguments[j];
								} else {
									pathBuilder.LineTo(absMoveTo);
								}
								last = path.Commands[i].Arguments[j];
								++j;
								break;

							case SvgPathCommandType.RelativeMoveTo:
								// The offset is added to last in path space before transforming.
								// For example, with last (5,5) and an argument of (1,2), the point
								// is (6,7).
								var relMoveTo = Vector2.Transform(path.Commands[i].Arguments[j] + last, localTransform);
								if (j == 0) {
									pathBuilder.MoveTo(relMoveTo);
									start = path.Commands[i].Arguments[j] + last;
								} else {
									pathBuilder.LineTo(relMoveTo);
								}
								last = path.Commands[i].Arguments[j] + last;
								++j;
								break;

							case SvgPathCommandType.AbsoluteLineTo:
								var absLineTo = Vector2.Transform(path.Commands[i].Arguments[j], localTransform);
								pathBuilder.LineTo(absLineTo);
								last = path.Commands[i].Arguments[j];
								++j;
								break;

							case SvgPathCommandType.RelativeLineTo:
								var relLineTo = Vector2.Transform(path.Commands[i].Arguments[j] + last, localTransform);
								pathBuilder.LineTo(relLineTo);
								last = path.Commands[i].Arguments[j] + last;
								++j;
								break;

							case SvgPathCommandType.AbsoluteCubicCurve:
								var absCubic0 = Vector2.Transform(path.Commands[i].Arguments[j + 0], localTransform);
								var absCubic1 = Vector2.Transform(path.Commands[i].Arguments[j + 1], localTransform);
								var absCubic2 = Vector2.Transform(path.Commands[i].Arguments[j + 2], localTransform);
								// The end point is the third SVG argument but is passed first,
								// followed by the two control points.
								pathBuilder.EstimateCubicTo(absCubic2, absCubic0, absCubic1);
								last = path.Commands[i].Arguments[j + 2];
								j += 3;
								break;

							case SvgPathCommandType.RelativeCubicCurve:
								// All three points are offset from the same last value, the point
								// before this segment; last only moves once the segment is done.
								var relCubic0 = Vector2.Transform(path.Commands[i].Arguments[j + 0] + last, localTransform);
								var relCubic1 = Vector2.Transform(path.Commands[i].Arguments[j + 1] + last, localTransform);
								var relCubic2 = Vector2.Transform(path.Commands[i].Arguments[j + 2] + last, localTransform);
								pathBuilder.EstimateCubicTo(relCubic2, relCubic0, relCubic1);
								last = path.Commands[i].Arguments[j + 2] + last;
								j += 3;
								break;

							case SvgPathCommandType.AbsoluteQuadraticCurve:
								var absQuadratic0 = Vector2.Transform(path.Commands[i].Arguments[j + 0], localTransform);
								var absQuadratic1 = Vector2.Transform(path.Commands[i].Arguments[j + 1], localTransform);
								// The builder takes the end point first and then the control
								// point.
								pathBuilder.CurveTo(absQuadratic1, absQuadratic0);
								last = path.Commands[i].Arguments[j + 1];
								j += 2;
								break;

							case SvgPathCommandType.RelativeQuadraticCurve:
								var relQuadratic0 = Vector2.Transform(path.Commands[i].Arguments[j + 0] + last, localTransform);
								var relQuadratic1 = Vector2.Transform(path.Commands[i].Arguments[j + 1] + last, localTransform);
								pathBuilder.CurveTo(relQuadratic1, relQuadratic0);
								last = path.Commands[i].Arguments[j + 1] + last;
								j += 2;
								break;

							default:
								// Other command types emit nothing and just step past one
								// argument.
								++j;
								break;
						}
					}
				}

				SvgElement pathClosest = path;
				// Walks up the parent chain to the nearest element that has a fill. If none has
				// one, the path is black.
				while (pathClosest != null && !pathClosest.Fill.HasValue) {
					pathClosest = pathClosest.Parent;
				}

				Color fillColor = Color.Black;
				if (pathClosest != null && pathClosest.Fill.HasValue) {
					fillColor = pathClosest.Fill.Value;
				}
				
				component.Fill = fillColor;
				// IndexCount is the number of indices this path appended. VertexEnd is an
				// exclusive upper bound.
				component.IndexCount = pathBuilder.CurrentIndicesCount - component.IndexStart;
				component.VertexEnd = (uint)pathBuilder.CurrentVerticesCount;
				componentsList.Add(component);
			}
		}

		public void Dispose()
		{
			// The binding is disposed before the buffers it refers to.
			BufferBinding.Dispose();
			VertexBuffer.Dispose();
			IndexBuffer.Dispose();
		}
	}
}
