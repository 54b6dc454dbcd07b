namespace RalviRel.Fixels.Input
{
    /// <summary>
    /// IInputState interface must be implemented by the InputState struct implementations of classes
    /// that use/handle inputs in this game.
    /// </summary>
    public interface IInputState
    {
        /// <summary>
        /// Stores the input state of the current inputs in the implementing class.
        /// </summary>
        void Store();
    }
}
