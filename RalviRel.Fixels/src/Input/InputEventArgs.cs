/*
 * Carries an identifier, a float position and the underlying platform event for one input.
 */
using System;

namespace RalviRel.Fixels.Input
{
	public class InputEventArgs
	{
		public string Identifier { get; set; }
		public float Position { get; set; }
		public EventArgs InternalEvent { get; set; }
	}
}
