using RalviRel.Algae.Platform;

namespace RalviRel.Fixels.Input
{
	/// <summary>
	/// Collects raw key events; Store turns the Just states into held ones.
	/// </summary>
	public class KeyboardState : IRawKeyboardInputHandler, IInputState
	{
		ButtonStateCollection<KeyCode> keys = new ButtonStateCollection<KeyCode>();

		public ButtonState this[KeyCode key]
		{
			get { return this.keys[key]; }
		}

		public void OnKeyDown(KeyboardEventArgs e)
		{
			keys.Press(e.Key);
		}

		public void OnKeyUp(KeyboardEventArgs e)
		{
			keys.Release(e.Key);
		}

		/// <summary>
		/// Call once per frame after reading input.
		/// </summary>
		public void Store()
		{
			keys.Store();
		}
	}
}
