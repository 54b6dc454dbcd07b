/*
 * Animates a pose on top of its bind pose: for each bone, Apply adds to the bind pose's angle and
 * position a blend of the From and To poses at mu, with angles going through Spinor.Slerp and
 * positions through Vector2.Lerp.
 */
using System;
using RalviRel.Algae;

namespace RalviRel.Fixels.Cue
{
	// Pose channels apply a setup pose.
	public class PoseChannel : Channel
	{
		Pose bindPose;
		public Pose From { get; set; }
		public Pose To { get; set; }

		public PoseChannel( AnimatableInstance pose, Pose bindPose )
			: base( pose )
		{
			if ( pose.Type != typeof( Pose ) )
			{
				throw new ArgumentException( "Expected an animatable pose." );
			}

			this.bindPose = bindPose;
		}

		public override void Apply( float mu )
		{
			Pose instance = AnimatableInstance.Instance as Pose;

			// From, To and the bind pose are read with the same bone index, so each needs at least
			// as many bones as the animated pose.
			for ( int i = 0; i < instance.Count; i++ )
			{
				BoneReference from = From[ i ];
				BoneReference to = To[ i ];
				instance[ i ].Transform = new BoneTransform()
				{
					Angle = bindPose[ i ].Transform.Angle
						+ Spinor.Slerp( new Spinor( from.Transform.Angle ), new Spinor( to.Transform.Angle ), mu ).Angle(),
					Position = bindPose[ i ].Transform.Position
						+ Vector2.Lerp( from.Transform.Position, to.Transform.Position, mu )
				};
			}
		}
	}
}
