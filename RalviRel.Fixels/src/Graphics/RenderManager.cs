/*
 * Holds a graphics device and a resource manager, along with two registries that rendering code
 * shares: named properties of any type, and at most one renderer per type. The constructor seeds
 * 3D and 2D view and projection matrices from the display, so renderers can read them by name
 * through GetProperty. Renderers are added and fetched by their generic type. Dispose disposes the
 * renderers that implement IDisposable and then empties the registry.
 */
using System;
using System.Collections.Generic;

using RalviRel.Algae;
using RalviRel.Algae.Graphics;
using RalviRel.Algae.Resources;

namespace RalviRel.Fixels.Graphics
{
    internal struct RenderManagerProperty
    {
        public Type Type;
        public object Property;
    }

    public class RenderManager : IDisposable
    {
        #region Fields and Properties

        public GraphicsDevice GraphicsDevice { get; private set; }
        public ResourceManager Resources { get; private set; }

        Dictionary<string, RenderManagerProperty> properties = new Dictionary<string, RenderManagerProperty>();
        Dictionary<Type, IRenderer> renderers = new Dictionary<Type, IRenderer>();

        #endregion

        #region Constructors/Destructors

        public RenderManager(GraphicsDevice graphicsDevice, ResourceManager resources)
        {
            this.GraphicsDevice = graphicsDevice;
            this.Resources = resources;

            // Create default properties
            SetProperty("3D/View", Matrix.Identity);
            // Each projection is computed once from the display at construction, from a quarter-pi
            // angle, the aspect ratio, and planes at 0.1 and 100.
            SetProperty("3D/Projection", Matrix.Perspective(
                (float)Math.PI / 4.0f, GraphicsDevice.Display.AspectRatio, 0.1f, 100.0f));
            SetProperty("2D/View", Matrix.Identity);
            SetProperty("2D/Projection", Matrix.Orthographic(0.0f,
                GraphicsDevice.Display.Settings.Width, 0.0f,
                GraphicsDevice.Display.Settings.Height, -1.0f, 1.0f));
        }

        #endregion

        #region Methods

        public void AddRenderer<R>(R renderer) where R : class, IRenderer
        {
            Type type = typeof(R);
            // The renderer is keyed by the compile-time type argument, and a second renderer for
            // the same type is ignored.
            if (!renderers.ContainsKey(type)){
                renderers.Add(type, renderer);
            }
        }

        public R GetRenderer<R>() where R : class, IRenderer
        {
            // Throws KeyNotFoundException if no renderer was added under R.
            return renderers[typeof(R)] as R;
        }

        public void SetProperty<P>(string name, P value)
        {
            properties[name] = new RenderManagerProperty() {
                Type = typeof(P), Property = value
            };
        }

        public P GetProperty<P>(string name)
        {
            if (properties.ContainsKey(name)){
                // The cast throws InvalidCastException if the stored value is not a P.
                return (P)properties[name].Property;
            }
            return default(P);
        }

        #endregion

        public void Dispose()
        {
            foreach (KeyValuePair<Type, IRenderer> entry in renderers){
                if (entry.Value is IDisposable){
                    (entry.Value as IDisposable).Dispose();
                }
            }
            renderers.Clear();
        }
    }
}
