/*
 * Lists the two repeat modes for an animation: Loop and Rock.
 */
namespace RalviRel.Fixels.Cue
{
    public enum AnimationLoopMode
    {
        Loop,
        Rock
    }
}
