using RalviRel.Fixels.Input;

namespace RalviRel.Fixels.Swift
{
	/// <summary>
	/// Base for classes that attach and detach their handlers on the shared InputManager.
	/// </summary>
	public abstract class InputProcessor
	{
		public InputManager InputManager { get; private set; }

		public InputProcessor( InputManager inputManager )
		{
			this.InputManager = inputManager;
		}

		/// <summary>
		/// Registers an input action to this processor.
		/// </summary>
		public abstract void Link();

		/// <summary>
		/// Unregisters an input action from this processor.
		/// </summary>
		public abstract void Unlink();
	}
}
