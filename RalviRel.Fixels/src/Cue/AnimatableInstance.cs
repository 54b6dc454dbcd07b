namespace RalviRel.Fixels.Cue
{
	using System;

	/// <summary>
	/// Presents an instance of an animatable type.
	/// </summary>
	public class AnimatableInstance
	{
		/// <summary>
		/// Gets/Sets the instance of this animatable type.
		/// </summary>
		private object instance;
		/// <summary>
		/// Only the exact Type is accepted, not subclasses. Null is always allowed.
		/// </summary>
		public object Instance
		{
			get { return instance; }
			set
			{
				// The check compares with Type, so Type must be set before the first assignment,
				// as the constructor does.
				if (value != null && value.GetType() != Type)
				{
					throw new ArgumentException();
				}

				instance = value;
			}
		}
		
		/// <summary>
		/// Gets the type of this animatable type.
		/// </summary>
		public Type Type { get; private set; }

		/// <summary>
		/// Initialises a new instance of the AnimatableInstance class.
		/// </summary>
		/// <param name="type">
		/// The type of animatable object this instance contains.
		/// </param>
		public AnimatableInstance(Type type)
			: this(type, null)
		{

		}

		/// <summary>
		/// Initialises a new instance of the AnimatableInstance class.
		/// </summary>
		/// <param name="instance">
		/// The animatable object that this class instance contains.
		/// </param>
		public AnimatableInstance(object instance)
			: this(instance.GetType(), instance)
		{

		}

		/// <summary>
		/// Initialises a new instance of the AnimatableInstance class.
		/// </summary>
		/// <param name="type">
		/// The type of animatable object this instance contains.
		/// </param>
		/// <param name="instance">
		/// The animatable object that this class instance contains.
		/// </param>
		public AnimatableInstance(Type type, object instance)
		{
			Type = type;
			Instance = instance;
		}
	}
}
