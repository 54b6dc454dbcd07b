/*
 * Callbacks for raw mouse movement and for mouse button down and up events.
 */
using RalviRel.Algae.Platform;

namespace RalviRel.Fixels.Input
{
    public interface IRawMouseInputHandler
    {
        void OnMouseMove(MouseEventArgs e);
        void OnMouseButtonDown(MouseEventArgs e);
        void OnMouseButtonUp(MouseEventArgs e);
    }
}
