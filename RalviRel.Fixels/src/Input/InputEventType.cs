/*
 * Classifies an input event as either movement or a command.
 */
namespace RalviRel.Fixels.Input
{
    public enum InputEventType
    {
        Movement,
        Command
    }
}
