using RalviRel.Algae;

namespace RalviRel.Fixels.World
{
    /// <summary>
    /// Describes a particle.
    /// </summary>
    public struct Particle
    {
        // Fields do not have documentations because it is trivial.
        public int DescriptionIndex;
        public Vector3 Position;
        public Vector3 Velocity;
        public Vector2 Scale;
        public Color Color;
        public float Age;
        public float LifeSpan;

        /// <summary>
        /// Gets a value that represents whether this particle should be cleaned up or not.
        /// </summary>
        public bool IsDead
        {
            // The test is strictly greater than, so a particle with Age equal to LifeSpan still
            // lives. With LifeSpan 0, it dies once Age is positive.
            get { return Age > LifeSpan; }
        }
    }
}
