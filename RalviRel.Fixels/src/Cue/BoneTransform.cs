/*
 * Holds a bone's pose as a 2D position and an angle.
 */
using RalviRel.Algae;

namespace RalviRel.Fixels.Cue
{
    public struct BoneTransform
    {
        public Vector2 Position;
        public float Angle;
    }
}
