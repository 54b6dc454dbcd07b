using RalviRel.Algae;

namespace RalviRel.Fixels.Graphics
{
    /// <summary>
    /// Ranges into shared vertex and index buffers describing one flat-filled path; the vertex
    /// range is end-exclusive.
    /// </summary>
    public struct PathInfo
    {
        /// <summary>
        /// Starting index.
        /// </summary>
        public uint VertexStart;
        /// <summary>
        /// Ending index.  End - Start is the number of vertices for this path.
        /// </summary>
        public uint VertexEnd;
        /// <summary>
        /// Starting index.
        /// </summary>
        public int IndexStart;
        /// <summary>
        /// Number of indices, starting with IndexStart, for this path.
        /// </summary>
        public int IndexCount;
        /// <summary>
        /// The fill style (flat color) for this path.
        /// </summary>
        public Color Fill;
    }
}
