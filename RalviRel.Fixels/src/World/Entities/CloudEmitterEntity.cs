using System;
using RalviRel.Algae;
using RalviRel.Fixels.Graphics;
using RalviRel.Fixels.Resources;

namespace RalviRel.Fixels.World.Entities
{
    /// <summary>
    /// Class representing a particle emitter entity which simulates clouds
    /// </summary>
    public class CloudEmitterEntity : ParticleEmitterEntity
    {
        /// <summary>
        /// Gets or sets the seed for the RNG which is used to decide the cloud configuration
        /// </summary>
        public int Seed { get; set; }

        /// <summary>
        /// Gets or sets the density of the cloud layer
        /// <para>This parameter must be chosen carefully, as it strongly bounds the amount of clouds per row/column in each cloud layer</para>
        /// </summary>
        public int Density { get; set; }

        /// <summary>
        /// Gets or sets the amount of descriptions/image instances used for clouds in the cloud layer
        /// </summary>
        public int CloudDescriptions { get; set; }
        
        /// <summary>
        /// Creates a new cloud emitter entity
        /// </summary>
        /// <param name="handle">The unique identifier of this entity</param>
        /// <param name="stage">The stage that this entity occupies</param>
        public CloudEmitterEntity(EntityHandle handle, Stage stage) : base(handle, stage)
        {
            
        }

        /// <summary>
        /// Loads the entity
        /// </summary>
        public override void Load()
        {
            // Load the cloud images
            for (int i = 0; i < CloudDescriptions; i++)
            {
                // Resource keys are numbered from 1, so description index 0 holds cloud1.
                // Descriptions must be added in this order because each particle's
                // DescriptionIndex refers to it.
                string resourceKey = string.Format("Clouds/cloud{0}", i+1);
                var data = Description.GetResource(resourceKey);

                Description.AddParticleDescription(data);
            }

            // Generate a config for the clouds
            Random rand = new Random(Seed);

            // One cloud is made per loop pass, so Density is also the total number of clouds.
            ParticleCount = Density;

            int index = 0;

            float posX = Position.X;
            // The entity's 2D Y position becomes world Z; the world Y axis carries the cloud
            // height.
            float posZ = Position.Y;

            for (int rowIndex = 0; rowIndex < Density; rowIndex++)
            {
                // Offsets snap to a Density-step grid and never reach the far edge. For example,
                // Density 4 and Size.X 8 give x in {-4, -2, 0, 2}. Changing the order of the rand
                // calls changes the layout for every seed.
                float x = MathHelper.Lerp(-Size.X/2, Size.X/2, rand.Next(Density)/(float)Density);
                float y = MathHelper.Lerp(-Size.Y/2, Size.Y/2, rand.Next(Density)/(float)Density);

                // Height varies in eighths from -0.5 to +0.375 around Height.
                float height = this.Height + MathHelper.Lerp(-0.5f, 0.5f, rand.Next(8)/8f);

                int textureIndex = rand.Next(CloudDescriptions);

                // Age is used as the fade rate in Update, from 0 to 15/16. A rate of 0 keeps alpha
                // fixed at 0.5.
                Particles[index++] = new Particle
                {
                    Age         = rand.Next(16)/16f,
                    LifeSpan    = float.PositiveInfinity,
                    DescriptionIndex = textureIndex,
                    Position    = new Vector3(posX + x, height, posZ + y),
                    Velocity    = Vector3.Zero,
                    Scale       = Vector2.One,
                    Color       = Color.White
                };
            }

            // Update the particle array
            Description.SetParticleArray(Particles);

            // Set the radius of the particle desc
            Description.Radius = Size.Length() * 0.5f;

            // Load the base behaviour
            base.Load();
        }


        // Variable which counts up the total time passed
        private float counter = 0;
        
        /// <summary>
        /// Updates the entity
        /// </summary>
        /// <param name="delta">The time passed since the last update</param>
        public override void Update(float delta)
        {
            // Inc the counter
            counter += delta;

            // Animate the alpha
            for (int i = 0; i < ParticleCount; i++)
            {
                // Sine is mapped from [-1, 1] to [0, 1]. One fade cycle lasts 2π/Age, so Age 0.5
                // gives about 12.6 time units.
                Particles[i].Color.Alpha = ((float)Math.Sin(counter * Particles[i].Age) + 1) / 2;
            }

            // Handle the base behaviour
            base.Update(delta);
        }
    }
}
