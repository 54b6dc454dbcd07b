/*
 * Four button states that separate just-changed presses and releases from steady ones.
 */
namespace RalviRel.Fixels.Input
{
    public enum ButtonState
    {
        JustPressed,
        Pressed,
        JustReleased,
        Released,
    }
}
