/*
 * SVG path commands in absolute and relative forms (move, line, cubic and quadratic curve), plus
 * End.
 */
namespace RalviRel.Fixels.Resources
{
    public enum SvgPathCommandType
    {
        AbsoluteMoveTo,
        RelativeMoveTo,
        AbsoluteLineTo,
        RelativeLineTo,
        AbsoluteCubicCurve,
        RelativeCubicCurve,
        AbsoluteQuadraticCurve,
        RelativeQuadraticCurve,
        End
    }
}
