using RalviRel.Algae;
using RalviRel.Algae.Graphics;

namespace RalviRel.Fixels.Graphics
{
    /// <summary>
    /// Represents a description.
    /// </summary>
    public abstract class Description
    {
        /// <summary>
        /// Gets the graphics device.
        /// </summary>
        public GraphicsDevice GraphicsDevice { get; private set; }

        /// <summary>
        /// Gets or sets the world matrix.
        /// </summary>
        public Matrix World { get; set; }

        /// <summary>
        /// Gets or sets a user-defined object.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Gets or sets the depth.
        /// </summary>
        public float Depth { get; set; }

        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// Gets or sets the tint.
        /// </summary>
        public Color Tint { get; set; }

        /// <summary>
        /// Creates a description.
        /// </summary>
        /// <param name="graphicsDevice">A graphics device.</param>
        public Description(GraphicsDevice graphicsDevice)
        {
            // The defaults are a white tint and an identity world. Depth and Priority start at
            // zero and Tag starts null.
            GraphicsDevice = graphicsDevice;
            Tint = Color.White;
            World = Matrix.Identity;
        }
    }

    /// <summary>
    /// Represents a description that can be duplicated.
    /// </summary>
    /// <typeparam name="D">The description type.</typeparam>
    public abstract class Description<D> : Description
        where D : Description
    {
        /// <summary>
        /// Creates a description.
        /// </summary>
        /// <param name="graphicsDevice">A graphics device.</param>
        public Description(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
        }

        /// <summary>
        /// Duplicates this description.
        /// </summary>
        /// <returns>A duplicate of this description.</returns>
        public abstract D Duplicate();

        /// <summary>
        /// Duplicates this description.
        /// </summary>
        /// <param name="obj">A description that will have attributes duplicated.</param>
        public abstract void Duplicate(D obj);
    }
}
