using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace RalviRel.Fixels.Input
{
    /// <summary>
    /// Represents a collection of button states.
    /// </summary>
    /// <typeparam name="I">A button enumeration.</typeparam>
    public class ButtonStateCollection<I> : IEnumerable<KeyValuePair<I, ButtonState>>, IInputState
    {
        /// <summary>
        /// Maps button identifiers with their corresponding state.
        /// </summary>
        private Dictionary<I, ButtonState> buttons = new Dictionary<I, ButtonState>();

        /// <summary>
        /// Gets the state of a button.
        /// </summary>
        /// <param name="index">A button identifier.</param>
        /// <returns>The state of a button.</returns>
        public ButtonState this[I index]
        {
            get
            {
                // Reading an unknown button stores Released for it, so a read changes the map.
                // Indexing while enumerating can therefore throw.
                ButtonState st = ButtonState.Released;
                if (buttons.ContainsKey(index))
                    st = buttons[index];
                else
                    buttons[index] = ButtonState.Released;

                return st;
            }
        }

        /// <summary>
        /// Changes all states to their non-transient equivalents.
        /// </summary>
        public void Store()
        {
            // The ToList copy is needed because assigning into a Dictionary while enumerating it
            // throws InvalidOperationException.
            foreach (var kv in buttons.ToList())
            {
                if (kv.Value == ButtonState.JustPressed)
                    buttons[kv.Key] = ButtonState.Pressed;
                else if (kv.Value == ButtonState.JustReleased)
                    buttons[kv.Key] = ButtonState.Released;
            }
        }

        /// <summary>
        /// Presses a button.
        /// </summary>
        /// <param name="button">A button identifier.</param>
        public void Press(I button)
        {
            // A press overwrites any state, and it stays JustPressed until the next Store.
            buttons[button] = ButtonState.JustPressed;
        }

        /// <summary>
        /// Releases a button.
        /// </summary>
        /// <param name="button">A button identifier.</param>
        public void Release(I button)
        {
            buttons[button] = ButtonState.JustReleased;
        }

        /// <summary>
        /// Gets the enumerator for this collection.
        /// </summary>
        /// <returns>An enumerator for this collection.</returns>
        public IEnumerator<KeyValuePair<I, ButtonState>> GetEnumerator()
        {
            return buttons.GetEnumerator();
        }

        #region Non-generic IEnumerable implementation
        IEnumerator IEnumerable.GetEnumerator()
        {
            return buttons.GetEnumerator();
        }
        #endregion
    }
}
