using System;
using System.Collections.Generic;

namespace RalviRel.Fixels.Cue
{
    /// <summary>
    /// Represents an animation collection.
    /// </summary>
    public abstract class AnimationCollection
    {
        /// <summary>
        /// Creates an animation.
        /// </summary>
        /// <param name="name">The name that will be carried over.</param>
        /// <returns>A new animation.</returns>
        /// <remarks>
        /// The reason for the name argument is that the animation is a concrete class.
        /// It uses a name to pass down to the abstract action method. This could be in
        /// the form of a chain of events.
        /// </remarks>
        /// <seealso cref="Action"/>
        public abstract Animation CreateAnimation(string name);
    }

    /// <summary>
    /// Represents a cue collection.
    /// </summary>
    public class CueCollection : AnimationCollection
    {
        /// <summary>
        /// Maps cue names to cue events.
        /// </summary>
        private Dictionary<string, CueEvent[]> cues = new Dictionary<string, CueEvent[]>();

        /// <summary>
        /// Adds a cue.
        /// </summary>
        /// <param name="name">The name of the cue.</param>
        /// <param name="cue">An array of cue events.</param>
        public void AddCue(string name, params CueEvent[] cue)
        {
            // The first cue registered under a name wins, and later ones with that name are
            // ignored silently. A null name throws.
            if (!cues.ContainsKey(name))
                cues.Add(name, cue);
        }

        /// <summary>
        /// Creates an animation.
        /// </summary>
        /// <param name="name">The name that will be carried over.</param>
        /// <returns>A new animation.</returns>
        /// <remarks>
        /// The reason for the name argument is that the animation is a concrete class.
        /// It uses a name to pass down to the abstract action method. This could be in
        /// the form of a chain of events.
        /// </remarks>
        /// <seealso cref="Action"/>
        public override Animation CreateAnimation(string name)
        {
            // An unknown name returns null. Each call creates a new Animation, but all of them
            // share the same event array.
            return cues.ContainsKey(name) ? new Animation(name, cues[name]) : null;
        }
    }
}
