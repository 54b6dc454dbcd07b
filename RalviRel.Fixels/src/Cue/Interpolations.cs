using System;
using System.Linq.Expressions;
using System.Reflection;

namespace RalviRel.Fixels.Cue
{
    /// <summary>
    /// Represents a channel.
    /// </summary>
    public abstract class Channel
    {
        /// <summary>
        /// Gets the animatable instance.
        /// </summary>
        public AnimatableInstance AnimatableInstance { get; private set; }

        /// <summary>
        /// Creates a channel.
        /// </summary>
        /// <param name="instance">A cue animatable instance.</param>
        public Channel(AnimatableInstance instance)
        {
            AnimatableInstance = instance;
        }

        /// <summary>
        /// Applies a linear transition using the specified mu value.
        /// </summary>
        /// <param name="mu">mu is in between the range [0, 1]. The closer it is to zero, the closer it will lean toward the first value. The closer to one, the closer it will lean toward the second value.</param>
        public abstract void Apply(float mu);
    }

    /// <summary>
    /// Represents a linear channel.
    /// </summary>
    /// <typeparam name="I">A class.</typeparam>
    /// <typeparam name="C">A value to interpolate.</typeparam>
    public abstract class LinearChannel<I, C> : Channel
        where I : class
        where C : struct
    {
        /// <summary>
        /// Gets or sets a value that provides the initial value.
        /// </summary>
        public C From { get; set; }

        /// <summary>
        /// Gets or sets a value that provides the final value.
        /// </summary>
        public C To { get; set; }

        /// <summary>
        /// Gets the property to change.
        /// </summary>
        public string Property { get; private set; }

        /// <summary>
        /// Creates a linear channel.
        /// </summary>
        /// <param name="instance">A cue animatable instance.</param>
        /// <param name="property">A property of the animatable entity.</param>
        public LinearChannel(AnimatableInstance instance, string property)
            : base(instance)
        {
            Property = property;
            // Link must run before the setter is used below. It throws InvalidCastException if the
            // instance is not an I.
            Link();

            // Set the first.
            SetMethod(AnimatableInstance.Instance as I, From);
        }

        /// <summary>
        /// Performs linear interpolation using the specified mu value.
        /// </summary>
        /// <param name="mu">mu is in between the range [0, 1]. The closer it is to zero, the closer it will lean toward the first value. The closer to one, the closer it will lean toward the second value.</param>
        /// <returns>Returns the computed value.</returns>
        protected abstract C Interpolate(float mu);

        /// <summary>
        /// Gets the compiled set expression.
        /// </summary>
        private Action<I, C> SetMethod { get; set; }

        /// <summary>
        /// Links the property.
        /// </summary>
        private void Link()
        {
            // Check the type.
            if (!(AnimatableInstance.Instance is I))
                throw new InvalidCastException();

            // Get the information required.
            PropertyInfo property = AnimatableInstance.Instance.GetType().GetProperty(Property);

            // Build an expression representing the setter.
            var instance = Expression.Parameter(AnimatableInstance.Instance.GetType());
            var value = Expression.Parameter(typeof(C));
            // GetProperty returns null for an unknown name, so the property must exist with a
            // public setter. Its type must be exactly C for the expression to build.
            var setterCall = Expression.Call(instance, property.GetSetMethod(), value);
            var setter = Expression.Lambda<Action<I, C>>(setterCall, instance, value);

            // Compile the lambda and convert it to a delegate.
            SetMethod = setter.Compile();
        }

        /// <summary>
        /// Applies a linear transition using the specified mu value.
        /// </summary>
        /// <param name="mu">mu is in between the range [0, 1]. The closer it is to zero, the closer it will lean toward the first value. The closer to one, the closer it will lean toward the second value.</param>
        public override void Apply(float mu)
        {
            // The setter is compiled once in Link, and each Apply only invokes it.
            SetMethod(AnimatableInstance.Instance as I, Interpolate(mu));
        }
    }

    /// <summary>
    /// Represents a single-linear channel.
    /// </summary>
    /// <typeparam name="I">A class.</typeparam>
    public class SingleLinearChannel<I> : LinearChannel<I, float>
        where I : class
    {
        /// <summary>
        /// Creates a single-linear channel.
        /// </summary>
        /// <param name="instance">A cue animatable instance.</param>
        /// <param name="property">A property of the animatable entity.</param>
        public SingleLinearChannel(AnimatableInstance instance, string property)
            : base(instance, property)
        {
        }

        /// <summary>
        /// Performs linear interpolation using the specified mu value.
        /// </summary>
        /// <param name="mu">A mu value.</param>
        /// <returns>Returns the computed value.</returns>
        protected override float Interpolate(float mu)
        {
            // For example, From 2, To 10 and mu 0.25 give 4. Nothing clamps mu, so values outside
            // [0, 1] extrapolate.
            return From * (1.0f - mu) + To * mu;
        }
    }
}
