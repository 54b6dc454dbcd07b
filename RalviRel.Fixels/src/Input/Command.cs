/*
 * Named input command; subclasses test an event's arguments in Check.
 */
namespace RalviRel.Fixels.Input
{
	using System;

	public abstract class Command
	{
		public string Identifier { get; private set; }

		public Command(string identifier)
		{
			Identifier = identifier;
		}

		public abstract bool Check(EventArgs eventArgs);
	}
}
