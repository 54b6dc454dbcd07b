using System;

namespace RalviRel.Fixels.Core
{
    /// <summary>
    /// A value Mu running from 0 to 1 going forward and back to 0 going backward, each way over its
    /// own duration in seconds.
    /// </summary>
    public class Transition
    {
        public float ForwardDuration { get; set; }
        public float BackwardDuration { get; set; }

        /// <summary>
        /// Starts Forward.
        /// </summary>
        public TransitionDirection Direction { get; private set; }

        /// <summary>
        /// Starts at 0.
        /// </summary>
        public float Mu { get; private set; }

        /// <summary>
        /// Mu has reached the end it is running to.
        /// </summary>
        public bool IsIdle
        {
            get { return this.Direction == TransitionDirection.Forward ? this.Mu >= 1.0f : this.Mu <= 0.0f; }
        }

        public void Reverse()
        {
            if (this.Direction == TransitionDirection.Forward)
            {
                this.Direction = TransitionDirection.Backward;
            }
            else
            {
                this.Direction = TransitionDirection.Forward;
            }
        }

        /// <summary>
        /// Moves Mu toward the end of the current direction, clamped; a zero duration reaches it at
        /// once.
        /// </summary>
        public void Update(float delta)
        {
            if (this.Direction == TransitionDirection.Forward)
            {
                this.Mu = this.ForwardDuration > 0.0f ? Math.Min(1.0f, this.Mu + delta / this.ForwardDuration) : 1.0f;
            }
            else
            {
                this.Mu = this.BackwardDuration > 0.0f ? Math.Max(0.0f, this.Mu - delta / this.BackwardDuration) : 0.0f;
            }
        }
    }
}
