/*
 * Lists the two directions, Forward and Backward, for playing an animation.
 */
namespace RalviRel.Fixels.Cue
{
    public enum AnimationPlaybackMode
    {
        Forward,
        Backward,
    }
}
