/*
 * Callbacks for raw key down and key up events.
 */
using RalviRel.Algae.Platform;

namespace RalviRel.Fixels.Input
{
    public interface IRawKeyboardInputHandler
    {
        void OnKeyDown(KeyboardEventArgs e);
        void OnKeyUp(KeyboardEventArgs e);
    }
}
