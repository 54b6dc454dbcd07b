/*
 * Holds one screen or layer of the game: a Transition plus a visibility status that the caller
 * sets through UpdateStatus. Showing runs the transition forward, and covering or hiding runs it
 * backward; Update only advances it. Exit sets a flag, and the state counts as exited once its
 * transition also reports idle. The input callbacks do nothing here and are for subclasses to
 * override.
 */
using System;
using RalviRel.Fixels.Input;

namespace RalviRel.Fixels.Core
{
    public class GameState : IInputHandler
    {
        public FixelsGame Game { get; private set; }
        public Transition Transition { get; protected set; }

        public bool IsPopup { get; protected set; }

        public GameStateStatus Status { get; private set; }

        /// <summary>
        /// Both conditions are needed, so an Exit called mid-transition does not count until the
        /// transition reports idle.
        /// </summary>
        public bool IsExited { get { return this.IsExiting && this.Transition.IsIdle; } }
        
        protected bool IsExiting { get; private set; }

        public GameState(FixelsGame game)
        {
            this.Transition = new Transition();
            this.Game = game;
        }

        /// <summary>
        /// isHidden is read only when isCovered is true; an uncovered state is always shown,
        /// whatever isHidden says.
        /// </summary>
        public void UpdateStatus(bool isCovered, bool isHidden)
        {
            if (isCovered)
            {
                this.Hide(isHidden);
            }
            else
            {
                this.Show();
            }
        }

        /// <summary>
        /// Advances the transition; overrides call the base method.
        /// </summary>
        public virtual void Update(float delta)
        {
            this.Transition.Update(delta);
        }

        /// <summary>
        /// Starts exiting: the game drops the state once its transition is at rest.
        /// </summary>
        public void Exit()
        {
            this.IsExiting = true;
        }

        public virtual void Draw()
        {
        }

        protected virtual void Show()
        {
            // Reverses only when running backward, so calling Show again while already forward
            // leaves the transition as it is instead of flipping it back.
            if (this.Transition.Direction == TransitionDirection.Backward)
            {
                this.Transition.Reverse();
            }
            this.Status = GameStateStatus.Active;
        }

        protected virtual void Hide(bool isHidden)
        {
            // Mirror of Show: only a forward transition is reversed, so repeated covering does not
            // toggle it.
            if (this.Transition.Direction == TransitionDirection.Forward)
            {
                this.Transition.Reverse();
            }
            // Both outcomes run the transition backward; they differ only in the Status recorded,
            // Hidden or Covered.
            if (isHidden)
            {
                this.Status = GameStateStatus.Hidden;
            }
            else
            {
                this.Status = GameStateStatus.Covered;
            }
        }

        public virtual void OnMovement(InputEventArgs e)
        {
        }

        public virtual void OnCommandPressed(InputEventArgs e)
        {
        }

        public virtual void OnCommandReleased(InputEventArgs e)
        {
        }
    }
}
