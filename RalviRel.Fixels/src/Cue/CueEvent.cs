namespace RalviRel.Fixels.Cue
{
    /// <summary>
    /// Represents one step of a cue, applied by an animation for its current frame.
    /// </summary>
    public abstract class CueEvent
    {
        /// <summary>
        /// Applies the event.
        /// </summary>
        /// <param name="mu">mu is in between the range [0, 1], the progress through the frame.</param>
        public abstract void Apply(float mu);
    }

    /// <summary>
    /// Represents a key frame: a set of channels moved together.
    /// </summary>
    public class KeyFrame : CueEvent
    {
        /// <summary>
        /// The channels of this key frame.
        /// </summary>
        private Channel[] channels;

        /// <summary>
        /// Creates a key frame.
        /// </summary>
        /// <param name="channels">The channels to apply.</param>
        public KeyFrame(params Channel[] channels)
        {
            this.channels = channels;
        }

        /// <summary>
        /// Applies each channel with the same mu value.
        /// </summary>
        /// <param name="mu">A mu value.</param>
        public override void Apply(float mu)
        {
            foreach (Channel channel in channels)
                channel.Apply(mu);
        }
    }
}
