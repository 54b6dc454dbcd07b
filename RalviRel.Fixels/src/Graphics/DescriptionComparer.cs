/*
 * Orders descriptions by ascending Depth and then by ascending Priority. Descriptions equal in
 * both compare as 0.
 */
using System.Collections.Generic;

namespace RalviRel.Fixels.Graphics
{
	public struct DescriptionComparer : IComparer<Description>
	{
		public int Compare(Description x, Description y)
		{
			if (x.Depth < y.Depth) {
				return -1;
			}

			if (x.Depth > y.Depth) {
				return 1;
			}

			if (x.Priority < y.Priority) {
				return -1;
			}

			if (x.Priority > y.Priority) {
				return 1;
			}

			return 0;
		}
	}
}
