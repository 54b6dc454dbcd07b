/*
 * Declares a world deserializer class that has no members.
 */
namespace RalviRel.Fixels.World
{
	using RalviRel.Algae;

	public class WorldDeserializer
	{
	}
}
