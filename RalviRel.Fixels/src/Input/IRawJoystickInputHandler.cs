/*
 * Callbacks for raw joystick events: axis changes, button down and up, and reconfiguration, which
 * carries plain EventArgs.
 */
using System;

using RalviRel.Algae.Platform;

namespace RalviRel.Fixels.Input
{
    public interface IRawJoystickInputHandler
    {
        void OnJoystickAxisChange(JoystickEventArgs e);
        void OnJoystickButtonDown(JoystickEventArgs e);
        void OnJoystickButtonUp(JoystickEventArgs e);
        void OnJoystickReconfiguration(EventArgs e);
    }
}
