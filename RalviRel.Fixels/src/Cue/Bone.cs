namespace RalviRel.Fixels.Cue
{
	using RalviRel.Algae;
	using System.Globalization;
	using System.Xml.Linq;

	/// <summary>
	/// One bone of a skeleton: its parent, the anchor it turns about and its bind transform.
	/// </summary>
	public class Bone
	{
		public string Name { get; private set; }

		/// <summary>
		/// Index of the parent bone, or -1 for none.
		/// </summary>
		public int Parent { get; private set; }

		public Vector2 Anchor { get; private set; }

		public BoneTransform BindTransform { get; private set; }

		/// <summary>
		/// The bone's place in the skeleton's z-order.
		/// </summary>
		public int Depth { get; set; }

		/// <summary>
		/// Reads a &lt;bone&gt; element. Bones are numbered from 1 in the file, so a parent of 0 is
		/// none; x, y and rotation give the bind transform as in &lt;bone-frame&gt;.
		/// </summary>
		public static Bone FromXElement(XElement element)
		{
			return new Bone
			{
				Name = element.Attribute("name").Value,
				Parent = int.Parse(element.Attribute("parent").Value, CultureInfo.InvariantCulture) - 1,
				Anchor = new Vector2(
					float.Parse(element.Attribute("anchor-x").Value, CultureInfo.InvariantCulture),
					float.Parse(element.Attribute("anchor-y").Value, CultureInfo.InvariantCulture)),
				BindTransform = new BoneTransform
				{
					Position = new Vector2(
						float.Parse(element.Attribute("x").Value, CultureInfo.InvariantCulture),
						float.Parse(element.Attribute("y").Value, CultureInfo.InvariantCulture)),
					Angle = float.Parse(element.Attribute("rotation").Value, CultureInfo.InvariantCulture)
				}
			};
		}
	}
}
