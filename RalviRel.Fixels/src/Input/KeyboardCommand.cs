/*
 * A Command that matches only keyboard events whose Key equals Code; an event of any other type,
 * or a null one, fails the as-cast and does not match.
 */
using System;
using RalviRel.Algae.Platform;

namespace RalviRel.Fixels.Input
{
    public class KeyboardCommand : Command
    {
        public KeyCode Code { get; set; }

        public KeyboardCommand(string identifier, KeyCode code) : base(identifier)
        {
            this.Code = code;
        }

        public override bool Check(EventArgs eventArgs)
        {
            var keyboardEventArgs = eventArgs as KeyboardEventArgs;
            if ((keyboardEventArgs != null) && (keyboardEventArgs.Key == this.Code))
            {
                return true;
            }
            return false;
        }
    }
}
