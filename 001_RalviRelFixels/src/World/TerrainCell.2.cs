namespace RalviRel.Fixels.World
{
    /// <summary>
    /// Height values at the four corners of one grid cell, plus its material.
    /// </summary>
    public struct TerrainCell
    {
        public float TopLeft;
        public float TopRight;
        public float BottomLeft;
        public float BottomRight;
        public string Material;
    }
}
