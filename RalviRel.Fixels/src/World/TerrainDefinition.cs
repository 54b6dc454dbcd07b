/*
 * Terrain size as an integer width and height, plus a default material name.
 */
namespace RalviRel.Fixels.World
{
    public struct TerrainDefinition
    {
        public int Width;
        public int Height;
        public string DefaultMaterial;
    }
}
