using RalviRel.Algae;
using RalviRel.Algae.Graphics;
using RalviRel.Fixels.Input;

namespace RalviRel.Fixels.Graphics
{
    /// <summary>
    /// Represents a terrain description.
    /// </summary>
    public class TerrainDescription : Description<TerrainDescription>
    {
        /// <summary>
        /// Gets or sets an array of terrain buffers.
        /// </summary>
        public TerrainBuffer[] Buffers { get; set; }

        /// <summary>
        /// Creates a default terrain description.
        /// </summary>
        /// <param name="graphicsDevice">A graphics device.</param>
        public TerrainDescription(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
        }

        /// <summary>
        /// Duplicates this description.
        /// </summary>
        /// <returns>A duplicate of this description.</returns>
        public override TerrainDescription Duplicate()
        {
            // A duplicate gets the same graphics device as this description.
            TerrainDescription result = new TerrainDescription(GraphicsDevice);
            Duplicate(result);
            return result;
        }

        /// <summary>
        /// Duplicates this description.
        /// </summary>
        /// <param name="obj">A description that will have attributes duplicated. Inherited values will have no effect.</param>
        public override void Duplicate(TerrainDescription obj)
        {
            // The buffers array is shared, so disposing the buffers of one description disposes
            // those of its duplicate too.
            obj.Buffers = Buffers;
            obj.World = World;
        }
    }
}
