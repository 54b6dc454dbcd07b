/*
 * Lays a flat grid of identical water tiles over the entity's area at its Height. The tiles are
 * scrolled by animating one shared particle transform. Load builds the grid once, and Update
 * shifts the translation along Direction and wraps it.
 */
using RalviRel.Algae;

namespace RalviRel.Fixels.World.Entities
{
    public class WaterEntity : ParticleEmitterEntity
    {
        // instance fields
        private float current;

        // public instance properties
        public float TileSize { get; set; }
        public Vector2 Direction { get; set; }
        public float SpeedMultiplier { get; set; }

        // public constructors
        public WaterEntity(EntityHandle handle, Stage stage)
            : base(handle, stage)
        {
        }

        // public instance methods
        public override void Load()
        {
            // create the only description
            Description.AddParticleDescription(Description.GetResource("Water/water"));

            // One tile every TileSize along each side: a 10 by 10 surface with TileSize 2 gives 25.
            int columns = (int)System.Math.Ceiling(Size.X / TileSize);
            // Ceiling keeps a partial tile: Size.X 10 with TileSize 3 gives 4 columns, so the grid
            // can extend past Size.
            int rows = (int)System.Math.Ceiling(Size.Y / TileSize);
            ParticleCount = columns * rows;

            // locate all the particles, from Position to Position + Size
            int i = 0;
            const float Pi = (float)System.Math.PI;
            // The grid starts at the Position corner rather than centred, and Position.Y becomes
            // world Z.
            for (int column = 0; column < columns; column++)
            {
                float x = Position.X + column * TileSize;
                for (int row = 0; row < rows; row++)
                {
                    float y = Position.Y + row * TileSize;
                    Particles[i++] = new Particle
                    {
                        Age = 0.0f,
                        LifeSpan = float.PositiveInfinity,
                        DescriptionIndex = 0,
                        Position = new Vector3(x, Height, y),
                        Scale = Vector2.One,
                        Color = Color.White
                    };
                }
            }
            Description.SetParticleArray(Particles);
            Description.Radius = Size.Length() * 0.5f;
            // Tiles are rotated three quarters of a turn about X, and Update reapplies this
            // rotation each time it replaces the transform.
            Description.ParticleTransform = Matrix.Rotation(Vector3.UnitX, Pi * 1.5f);

            base.Load();
        }
        public override void Update(float delta)
        {
            const float Pi = (float)System.Math.PI;
            // current is the scroll offset as a fraction of Direction. With SpeedMultiplier 0.5
            // and delta 0.1 it reaches 1 after 20 updates.
            current += delta * SpeedMultiplier;
            Description.ParticleTransform = Matrix.Translation(new Vector3(Direction.X, 0.0f, Direction.Y) * current) * Matrix.Rotation(Vector3.UnitX, Pi * 1.5f);
            // The reset comes after the transform is set, so the frame reaching 1 still shows the
            // full offset.
            if (current >= 1.0f)
            {
                current = 0.0f;
            }

            base.Update(delta);
        }
    }
}
