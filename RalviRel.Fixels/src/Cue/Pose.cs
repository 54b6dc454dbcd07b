/*
 * Stores a per-bone transform for a skeleton and turns it into one matrix per bone. Each
 * BoneReference pairs a Bone with a BoneTransform that starts as the bone's bind transform and can
 * be reset to it. A Pose is an indexable, enumerable array of these references. GetTransforms
 * rotates each bone about its anchor, offsets it, and then multiplies in the parent's already
 * finished matrix.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalviRel.Algae;

namespace RalviRel.Fixels.Cue
{
	public class BoneReference
	{
		public Bone Bone { get; private set; }
		public BoneTransform Transform { get; set; }

		public BoneReference(Bone bone)
		{
			this.Bone = bone;
			this.Transform = bone.BindTransform;
		}

		/// <summary>
		/// Resets the transform applied to the bone to the bind pose one.
		/// </summary>
		public void ResetTransform()
		{
			this.Transform = this.Bone.BindTransform;
		}
	}

	public class Pose : IEnumerable<BoneReference>
	{
		BoneReference[] bones;

		public BoneReference this[int index]
		{
			get { return bones[index]; }
			set { bones[index] = value; }
		}

		public int Count
		{
			get { return this.bones.Length; }
		}
		
		public Pose(Bone[] bones)
		{
			this.bones = new BoneReference[bones.Length];
			for (int i = 0; i < bones.Length; i++) {
				this.bones[i] = new BoneReference(bones[i]);
			}
		}

		public Pose(BoneReference[] bones)
		{
			// Clone copies the array, but the BoneReference objects inside it are shared with the
			// caller's array.
			this.bones = (BoneReference[])bones.Clone();
		}

		/// <summary>
		/// Gets the 2D matrix transformation of each bone, combined with its parent's.
		/// </summary>
		public Matrix[] GetTransforms()
		{
			Matrix[] mats = new Matrix[this.bones.Length];
			for (int i = 0; i < this.bones.Length; i++) {
				Vector2 anchor = bones[i].Bone.Anchor;
				Vector2 position = bones[i].Transform.Position;
				float angle = bones[i].Transform.Angle;
				
				// Read right to left: move the anchor to the origin, rotate about Z, then move
				// back and add the offset. For example, with anchor (1,0), angle 0 and position
				// (2,0), this is a plain translation by (2,0).
				mats[i] = Matrix.Translation(new Vector3(anchor + position)) * Matrix.Rotation(Vector3.UnitZ, angle) * Matrix.Translation(new Vector3(-anchor));
				// A negative Parent marks a root. Otherwise the parent's index must be lower than
				// the child's, because its matrix has to be final before the child uses it.
				if (bones[i].Bone.Parent >= 0) {
					mats[i] = mats[bones[i].Bone.Parent] * mats[i];
				}
			}

			return mats;
		}

		public IEnumerator<BoneReference> GetEnumerator()
		{
			return bones.AsEnumerable().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return bones.GetEnumerator();
		}
	}
}
