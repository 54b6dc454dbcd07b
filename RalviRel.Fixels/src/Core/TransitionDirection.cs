/*
 * Names the two directions, Forward and Backward, in which a transition runs.
 */
namespace RalviRel.Fixels.Core
{
    public enum TransitionDirection
    {
        Forward,
        Backward
    }
}
