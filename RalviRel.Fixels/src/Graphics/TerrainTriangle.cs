/*
 * Holds three unsigned vertex indices that together define one terrain triangle.
 */
namespace RalviRel.Fixels.Graphics
{
	public struct TerrainTriangle
	{
		public uint Index0;
		public uint Index1;
		public uint Index2;

		public TerrainTriangle(uint index0, uint index1, uint index2)
		{
			this.Index0 = index0;
			this.Index1 = index1;
			this.Index2 = index2;
		}
	}
}
