/*
 * Callbacks for a command being pressed or released, each given InputEventArgs.
 */
namespace RalviRel.Fixels.Input
{
    public interface IInputHandler
    {
        void OnCommandPressed(InputEventArgs e);
        void OnCommandReleased(InputEventArgs e);
    }
}
