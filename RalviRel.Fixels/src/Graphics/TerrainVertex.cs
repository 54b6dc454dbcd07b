namespace RalviRel.Fixels.Graphics
{
	using RalviRel.Algae;
	using RalviRel.Algae.Graphics;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Sequential layout keeps the byte offsets below: Position at 0 and Texture at 12, just after
	/// three 4-byte floats.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct TerrainVertex
	{
		public Vector3 Position;
		public Vector2 Texture;

		public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
			new VertexElement(0, VertexElementFormat.Vector3, 0, "terrain_Position"),
			new VertexElement(12, VertexElementFormat.Vector2, 1, "terrain_Texture"));
	}
}
