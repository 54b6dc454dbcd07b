namespace RalviRel.Fixels.World
{
	using RalviRel.Algae;

	/// <summary>
	/// The entity's description data is not stored on the entity. It is fetched from the Stage by
	/// Handle on every access.
	/// </summary>
	public class Entity
	{
		public EntityHandle Handle { get; private set; }
		public Stage Stage { get; private set; }
		public EntityDescriptionData Description
		{
			get { return Stage.GetEntityDataByHandle(Handle); }
		}

		public string Name { get; set; }
		public Vector2 Position { get; set; }
		public Vector2 Size { get; set; }

		/// <summary>
		/// Gets the visual height this entity occupies. This is used to efficiently store linked
		/// descriptions associated with this object.
		/// </summary>
		public float Height { get; protected set; }

		/// <summary>
		/// Size defaults to one unit in each direction.
		/// </summary>
		protected Entity(EntityHandle handle, Stage stage)
		{
			Handle = handle;
			Stage = stage;
			Size = Vector2.One;
		}

		/// <summary>
		/// Updates the state and other relevant semantics of this entity.
		/// </summary>
		/// <param name="delta">
		/// The time elapsed since the last update.
		/// </param>
		public virtual void Update(float delta)
		{
			// Subclasses that override Update must call the base method, or the description will
			// no longer be updated.
			UpdateDescription(delta);
		}

		/// <summary>
		/// Updates the Description associated with this entity.
		/// </summary>
		/// <param name="delta">
		/// The time elapsed since the last update.
		/// </param>
		public virtual void UpdateDescription(float delta)
		{

		}

		/// <summary>
		/// Called after the description has been loaded.
		/// </summary>
		public virtual void Load()
		{

		}

		/// <summary>
		/// Called before the description is unloaded.
		/// </summary>
		public virtual void Unload()
		{

		}
	}
}
