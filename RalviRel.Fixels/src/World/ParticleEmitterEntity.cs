namespace RalviRel.Fixels.World
{
    public class ParticleEmitterEntity : Entity
    {
        /// <summary>
        /// Stays null until ParticleCount is first given a positive value.
        /// </summary>
        protected Particle[] Particles { get; private set; }

        private int particleCount;
        public int ParticleCount
        {
            get { return particleCount; }
            set
            {
                // Only the first positive value is stored and allocates the array, for example 8
                // gives eight slots; any later assignment, and any zero or negative value, is
                // ignored.
                if (particleCount == 0 && value > 0)
                {
                    particleCount = value;
                    Particles = new Particle[particleCount];
                }
            }
        }

        public ParticleEmitterEntity(EntityHandle handle, Stage stage)
            : base(handle, stage)
        {
        }
    }
}
