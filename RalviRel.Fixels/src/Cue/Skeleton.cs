namespace RalviRel.Fixels.Cue
{
	using RalviRel.Algae;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Xml.Linq;

	/// <summary>
	/// A skeleton, which defines the blueprints for animation such as a series of poses for the object. It
	/// effectively lends its ability to animate to an object.
	/// </summary>
	public class Skeleton : AnimationCollection, IEnumerable<Bone>
	{
		/// <summary>
		/// Animation name mapped to its looping key frames. Adding a duplicate name while loading
		/// throws.
		/// </summary>
		private Dictionary<string, KeyFrame[]> animations = new Dictionary<string, KeyFrame[]>();

		private Bone[] bones;
		private AnimatableInstance pose;

		/// <summary>
		/// Gets the bone at the specified index.
		/// </summary>
		/// <param name="index">
		/// The index of the bone.
		/// </param>
		/// <returns>
		/// The bone corresponding to the specified index.
		/// </returns>
		public Bone this[int index]
		{
			get { return bones[index]; }
		}

		/// <summary>
		/// Gets the current pose for this skeleton.
		/// </summary>
		public Pose CurrentPose
		{
			get { return pose.Instance as Pose; }
		}

		/// <summary>
		/// Gets the bind pose for this skeleton.
		/// </summary>
		public Pose BindPose { get; private set; }

		/// <summary>
		/// Initialises a new instance of the skeleton class.
		/// </summary>
		private Skeleton()
		{
			// The pose holder only accepts Pose instances, and the key frames animate it through
			// PoseChannel.
			pose = new AnimatableInstance(typeof(Pose));
		}

		public override Animation CreateAnimation(string name)
		{
			if (!animations.ContainsKey(name))
			{
				return null;
			}

			return new Animation(name, animations[name]);
		}

		/// <summary>
		/// Gets the index of a bone that is stored in this skeleton with the given name.
		/// </summary>
		/// <param name="name">
		/// The name of the bone.
		/// </param>
		/// <returns>
		/// The index of the bone, or -1 if no bone was found with this name.
		/// </returns>
		public int GetBoneIndexByName(string name)
		{
			for (int i = 0; i < bones.Length; i++)
			{
				if (bones[i].Name == name)
				{
					return i;
				}
			}

			return -1;
		}

		public static Skeleton FromStream(System.IO.Stream stream)
		{
			return FromXElement(XDocument.Load(stream).Root);
		}

		public static Skeleton FromXElement(XElement element)
		{
			Skeleton skeleton = new Skeleton();

			var boneElements = element.Element("bones").Elements("bone");
			skeleton.bones = new Bone[boneElements.Count()];

			int index = 0;

			foreach (var boneElement in boneElements)
			{
				skeleton.bones[index] = Bone.FromXElement(boneElement);
				index++;
			}

			// The current pose and the bind pose are separate Pose objects built from the same
			// bones.
			skeleton.pose.Instance = new Pose(skeleton.bones);
			skeleton.BindPose = new Pose(skeleton.bones);

			var zOrderElements = element.Element("z-order").Elements("reference");

			int i = 0;

			foreach (var zOrderElement in zOrderElements)
			{
				// Bone indices in the file start at 1, so subtracting one gives an array index.
				// The position in z-order becomes Depth, starting at 0.
				int boneIndex = int.Parse(zOrderElement.Attribute("bone").Value, CultureInfo.InvariantCulture) - 1;
				skeleton.bones[boneIndex].Depth = i;
				i++;
			}

			var animationElements = element.Element("animations").Elements("animation");
			Pose[] poses;

			foreach (var animationElement in animationElements)
			{
				var frameElements = animationElement.Element("frames").Elements("frame");
				poses = new Pose[frameElements.Count()];

				var frameIndex = 0;

				foreach (var frameElement in frameElements)
				{
					// Every frame begins with a reference to each bone, so bones missing from a
					// frame get a zero offset and stay in their bind transform.
					BoneReference[] boneReferences = new BoneReference[skeleton.bones.Length];

					for (int j = 0; j < skeleton.bones.Length; j++)
					{
						boneReferences[j] = new BoneReference(skeleton.bones[j]) { Transform = new BoneTransform() };
					}

					var boneFrameElements = frameElement.Elements("bone-frame");

					foreach (var boneFrameElement in boneFrameElements)
					{
						var boneFrameIndex = int.Parse(boneFrameElement.Attribute("bone").Value, CultureInfo.InvariantCulture) - 1;

						var x = float.Parse(boneFrameElement.Attribute("x").Value, CultureInfo.InvariantCulture);
						var y = float.Parse(boneFrameElement.Attribute("y").Value, CultureInfo.InvariantCulture);
						var angle = float.Parse(boneFrameElement.Attribute("rotation").Value, CultureInfo.InvariantCulture);

						boneReferences[boneFrameIndex].Transform = new BoneTransform
						{
							Angle = angle,
							Position = new Vector2(x, y)
						};
					}

					poses[frameIndex++] = new Pose(boneReferences);
				}

				KeyFrame[] keyFrames = new KeyFrame[poses.Length];

				for (int j = 0; j < keyFrames.Length; j++)
				{
					// Each key frame blends from one pose to the next, and the last wraps round to
					// the first. With three frames the pairs are 0→1, 1→2 and 2→0. A single frame
					// blends into itself.
					keyFrames[j] = new KeyFrame(new PoseChannel(skeleton.pose, skeleton.BindPose)
					{
						From = poses[j],
						To = poses[(j + 1) % poses.Length]
					});
				}

				skeleton.animations.Add(animationElement.Attribute("name").Value, keyFrames);
			}

			return skeleton;
		}

		public IEnumerator<Bone> GetEnumerator()
		{
			return bones.AsEnumerable().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return bones.GetEnumerator();
		}
	}
}
