/*
 * Water vertex made of two Vector2 fields laid out in order. The declaration puts them at byte
 * offsets 0 and 8, with usage indices 0 and 1.
 */
namespace RalviRel.Fixels.Graphics
{
	using RalviRel.Algae;
	using RalviRel.Algae.Graphics;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public struct WaterVertex
	{
		public Vector2 Position;
		public Vector2 Parameter;

		public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
			new VertexElement(0, VertexElementFormat.Vector2, 0, "water_Position"),
			new VertexElement(8, VertexElementFormat.Vector2, 1, "water_Parameter"));
	}
}
