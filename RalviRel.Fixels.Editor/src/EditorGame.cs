/*
 * Editor game that adds a TestState after base content loads and exits the game when the window
 * closes.
 */
using RalviRel.Fixels.World;

namespace RalviRel.Fixels.Editor
{
    class EditorGame : FixelsGame
    {
        protected override void LoadContent()
        {
            base.LoadContent();

            AddState(new TestState(this));
        }

		protected override void OnClose()
        {
            Exit();

			base.OnClose();
        }
    }
}
