/*
 * Scatters grass particles over a rectangle centred on the entity's position. Each particle sits
 * at the terrain height and gets one of the loaded grass descriptions at random. The particle
 * array and description data are filled before the base Load runs.
 */
using RalviRel.Algae;

namespace RalviRel.Fixels.World.Entities
{
    public class GrassEmitterEntity : ParticleEmitterEntity
    {
        // data
        public int Seed { get; set; }
        public int Density { get; set; }
        public int GrassDescriptions { get; set; }

        // constructor
        public GrassEmitterEntity(EntityHandle handle, Stage stage)
            : base(handle, stage)
        {
        }

        // methods
        public override void Load()
        {
            // Resources are numbered from one: GrassDescriptions 3 loads Grass/grass1 to
            // Grass/grass3 as description indices 0 to 2.
            for (int i = 0; i < GrassDescriptions; i++)
            {
                string path = string.Format("Grass/grass{0}", i + 1);
                DescriptionData desc = Description.GetResource(path);
                Description.AddParticleDescription(desc);
            }

            // Seeding with Seed makes positions and description choices repeat on every load with
            // the same Seed.
            System.Random random = new System.Random(Seed);
            ParticleCount = Density;

            int j = 0;
            float startX = Position.X;
            float startY = Position.Y;
            // Each axis offset takes one of eight steps from -Size/2 up to 3/8 of Size. With
            // Size.X 16 the offsets are -8, -6 and so on up to 6, so the far edge is never reached
            // and particles can share a spot.
            for (int i = 0; i < Density; i++)
            {
                // create a random-positioned particle
                float x = MathHelper.Lerp(-Size.X * 0.5f, Size.X * 0.5f, random.Next(8) / 8.0f);
                float y = MathHelper.Lerp(-Size.Y * 0.5f, Size.Y * 0.5f, random.Next(8) / 8.0f);
                // Position.Y and Size.Y map to world Z, and the terrain supplies the vertical
                // coordinate.
                float h = this.Stage.Terrain.GetHeight(startX + x, startY + y);

                // choose a random description
                int description = random.Next(GrassDescriptions);

                Particles[j++] = new Particle
                {
                    Age = 0.0f,
                    LifeSpan = float.PositiveInfinity,
                    DescriptionIndex = description,
                    Position = new Vector3(startX + x, h, startY + y),
                    Velocity = Vector3.Zero,
                    Scale = Vector2.One,
                    Color = Color.White
                };
            }
            Description.SetParticleArray(Particles);
            Description.Radius = Size.Length() * 0.5f;

            base.Load();
        }
    }
}
