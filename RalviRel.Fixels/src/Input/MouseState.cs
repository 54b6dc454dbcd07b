/*
 * Tracks mouse position and button states from raw platform callbacks. Store saves the current
 * position and forwards to the button collection's Store, so Difference is the movement since the
 * last Store call. Read Difference before calling Store, because right after Store it is zero.
 */
using RalviRel.Algae;
using RalviRel.Algae.Platform;

namespace RalviRel.Fixels.Input
{
	public class MouseState : IRawMouseInputHandler, IInputState
	{
		ButtonStateCollection<int> buttons = new ButtonStateCollection<int>();
		Vector2 oldPosition;
		
		public ButtonState this[int button]
		{
			get { return this.buttons[button]; }
		}

		public Vector2 Difference
		{
			get { return this.Position - oldPosition; }
		}

		public Vector2 Position { get; private set; }

		public void OnMouseMove(MouseEventArgs e)
		{
			this.Position = e.Position;
		}

		public void OnMouseButtonDown(MouseEventArgs e)
		{
			buttons.Press(e.Button);
		}

		public void OnMouseButtonUp(MouseEventArgs e)
		{
			buttons.Release(e.Button);
		}

		public void Store()
		{
			this.oldPosition = this.Position;
			buttons.Store();
		}
	}
}
