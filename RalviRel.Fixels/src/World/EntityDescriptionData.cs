/*
 * Draws an entity as a skeleton with description data attached to its bones, plus a set of
 * particles. Load must run before attaching data or drawing, because it sizes the per-bone lists
 * from the skeleton's bind pose. Calls to Load after the first do nothing. Update advances the
 * current animation and a transition whose progress turns every bone from 0 to π about Y. PreDraw
 * uses the bind pose when no animation is set and the skeleton's current pose otherwise, and
 * passes each bone's data its combined transform. PostDraw forwards to every attached and particle
 * description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalviRel.Algae;
using RalviRel.Algae.Graphics;
using RalviRel.Fixels.Cue;
using RalviRel.Fixels.Graphics;
using RalviRel.Fixels.Core;

namespace RalviRel.Fixels.World
{
	public class EntityDescriptionData : DescriptionData
	{
		private struct IndexedDescriptionData
		{
			public int Index;
			public DescriptionData Data;
		}

		/// <summary>
		/// Shared by the current animation and both directions of the rotation transition. The
		/// setter pushes a new value to all three.
		/// </summary>
		float frameDuration = 0.5f;
		Transition rotationTransition;
		List<IndexedDescriptionData>[] bones;
		DescriptionData[] resources;
		List<DescriptionData> particleDescriptions = new List<DescriptionData>();
		Particle[] particles;

		public bool IsLoaded { get; private set; }
		public EntityHandle Handle { get; private set; }
		public Stage Stage { get; private set; }
		public Entity Entity { get { return Stage.GetEntityByHandle(Handle); } }
		public Skeleton Skeleton { get; private set; }
		public Animation CurrentAnimation { get; private set; }
		public float FrameDuration
		{
			get { return this.frameDuration; }
			set
			{
				this.frameDuration = value;
				if (CurrentAnimation != null) {
					this.CurrentAnimation.FrameDuration = frameDuration;
				}
				this.rotationTransition.ForwardDuration = frameDuration;
				this.rotationTransition.BackwardDuration = frameDuration;
			}
		}
		public float Radius { get; set; }
		public Matrix ParticleTransform { get; set; }
		public int ParticleDescriptionCount { get { return particleDescriptions.Count; } }
		public int ResourceCount { get { return resources.Length; } }

		public EntityDescriptionData(EntityHandle handle, Stage stage)
		{
			this.Handle = handle;
			this.Stage = stage;

			rotationTransition = new Transition() { ForwardDuration = this.frameDuration, BackwardDuration = this.frameDuration };
			ParticleTransform = Matrix.Identity;
		}

		public override void Update(float delta)
		{
			if (CurrentAnimation != null) {
				CurrentAnimation.Update(delta);
			}
			this.rotationTransition.Update(delta);
			
			base.Update(delta);
		}

		public bool SwitchAnimation(string animationName)
		{
			// An unknown name leaves CurrentAnimation null, so drawing falls back to the bind pose
			// and this returns false.
			this.CurrentAnimation = Skeleton.CreateAnimation(animationName);
			if (CurrentAnimation != null) {
				this.CurrentAnimation.FrameDuration = this.frameDuration;
			}
			return this.CurrentAnimation != null;
		}

		public void SetTilt(Vector2 direction)
		{
			// Positive X while moving forward, or negative X while moving backward, reverses the
			// transition. Zero X changes nothing.
			if ((direction.X > 0.0f && this.rotationTransition.Direction == TransitionDirection.Forward) ||
				(direction.X < 0.0f && this.rotationTransition.Direction == TransitionDirection.Backward)) {
				this.rotationTransition.Reverse();
			}
		}

		#region Resource Loading
		public void Load(Skeleton skeleton, DescriptionData[] data)
		{
			if (!IsLoaded) {
				this.resources = data;
				this.Skeleton = skeleton;

				// One list per bone, indexed the same way as the skeleton's bones and the arrays
				// from GetTransforms.
				this.bones = new List<IndexedDescriptionData>[skeleton.BindPose.Count];
				for (int i = 0; i < this.bones.Length; i++) {
					this.bones[i] = new List<IndexedDescriptionData>();
				}
				
				this.IsLoaded = true;
			}
		}

		public DescriptionData GetResource(string id)
		{
			// Returns null when no resource has that identifier.
			return resources.FirstOrDefault(d => d.Identifier == id);
		}

		/// <summary>
		/// An unknown bone name is ignored. Data on the same bone is kept sorted by depth index so
		/// it draws in that order. Returns whether the data was attached.
		/// </summary>
		public bool AttachDataToBone(string bone, int depthIndex, DescriptionData data)
		{	
			int index = Skeleton.GetBoneIndexByName(bone);
			if (index >= 0) {
				bones[index].Add(new IndexedDescriptionData() { Index = depthIndex, Data = data });
				// The list is re-sorted after each add, so PreDraw visits entries in ascending
				// depth index.
				bones[index].Sort((a, b) => { return a.Index.CompareTo(b.Index); });
			}

			return index >= 0;
		}

		public void SetParticleArray(Particle[] particles)
		{
			this.particles = particles;
		}

		public void AddParticleDescription(DescriptionData data)
		{
			this.particleDescriptions.Add(data);
		}
		#endregion

		public override void PreDraw(float depth, int priority, Matrix parentTransform, RenderManager renderManager)
		{
			var frustum = Stage.Camera.GetFrustum();

			// Maps the entity's 2D X,Y to world X,Z, with Height as Y, for the particle offsets
			// below.
			Vector3 ownerPos = new Vector3(Entity.Position.X, Entity.Height, Entity.Position.Y);

			// Curve with the parent transformation
			var terrainRenderer = renderManager.GetRenderer<TerrainRenderer>();
			terrainRenderer.CurvePosition(Vector3.Zero, parentTransform);

			Matrix[] transforms;
			if (CurrentAnimation == null) {
				transforms = Skeleton.BindPose.GetTransforms();
			} else {
				transforms = Skeleton.CurrentPose.GetTransforms();
			}
			
			for (int i = 0; i < bones.Length; i++) {
				// Mu 0 gives no turn, Mu 1 gives π, and Mu 0.5 gives π/2. The same angle applies
				// to every bone.
				float angle = MathHelper.Lerp(0.0f, (float)Math.PI, rotationTransition.Mu);
				Matrix rot = Matrix.Rotation(Vector3.UnitY, angle);
				var localTransform = parentTransform * rot * transforms[i];
				
				foreach (var boneData in bones[i]) {
					// The bone's Depth from the skeleton is passed as the priority, while depth is
					// forwarded unchanged.
					boneData.Data.PreDraw(depth, Skeleton[i].Depth, localTransform, renderManager);
				}
			}

			// Assuming that the Y is UP!
			if (particles != null) {
				for (int i = 0; i < particles.Length; i++) {
					if (!particles[i].IsDead) {
						// Each particle is placed relative to the owner, scaled in X and Y only,
						// and then ParticleTransform is applied.
						var localTransform = Matrix.Translation(particles[i].Position - ownerPos) * parentTransform * Matrix.Scale(new Vector3(particles[i].Scale.X, particles[i].Scale.Y, 1.0f)) * this.ParticleTransform;
						// DescriptionIndex must be a valid index into the list filled by
						// AddParticleDescription.
						var pdata = this.particleDescriptions[particles[i].DescriptionIndex];

						// Set the tinting color - hacky!
						var vdesc = pdata.GetDescription();
						if (vdesc != null) {
							vdesc.Tint = particles[i].Color;
						}
						// The particle's Z position is used as its draw depth.
						pdata.PreDraw(particles[i].Position.Z, localTransform, renderManager);
					}
				}
			}
		}

		public override void PostDraw()
		{
			for (int i = 0; i < bones.Length; i++) {
				foreach (var boneData in bones[i]) {
					boneData.Data.PostDraw();
				}
			}

			foreach (var data in particleDescriptions) {
				data.PostDraw();
			}
		}
	}
}
