// Stand-in for the maker's RalviRel.Algae engine, written from the project's calls: resources loaded
// from files under a folder by the loader registered for their type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using RalviRel.Algae.Graphics;

namespace RalviRel.Algae.Resources
{
    /// <summary>
    /// What a loader is given besides the file.
    /// </summary>
    public class ResourceLoadData
    {
        public GraphicsDevice GraphicsDevice { get; set; }
        public object Data { get; set; }
    }

    /// <summary>
    /// Loads the resources of one type.
    /// </summary>
    public interface IResourceLoader
    {
        Type ResourceType { get; }
        IDisposable LoadResource(Stream stream, ResourceLoadData data);
        IDisposable CreateDefaultResource(ResourceLoadData data);
    }

    /// <summary>
    /// Loads resources by path relative to ResourcePath and keeps each until Clear. The loaders are
    /// the IResourceLoader classes of the loaded assemblies.
    /// </summary>
    public class ResourceManager : IDisposable
    {
        private static readonly ConditionalWeakTable<object, string> paths = new ConditionalWeakTable<object, string>();

        private GraphicsDevice graphicsDevice;
        private Dictionary<string, IDisposable> resources = new Dictionary<string, IDisposable>();

        public string ResourcePath { get; private set; }

        public ResourceManager(GraphicsDevice graphicsDevice, string resourcePath)
        {
            this.graphicsDevice = graphicsDevice;
            ResourcePath = resourcePath;
        }

        /// <summary>
        /// Gets the path that a resource was loaded from, or its type name.
        /// </summary>
        public static string GetPath(object resource)
        {
            string path;
            return resource != null && paths.TryGetValue(resource, out path) ? path : string.Format("{0}", resource);
        }

        public Stream OpenStream(string relativePath)
        {
            return File.OpenRead(Path.Combine(ResourcePath, relativePath));
        }

        public T Load<T>(string relativePath) where T : class, IDisposable
        {
            return Load<T>(relativePath, null);
        }

        public T Load<T>(string relativePath, object data) where T : class, IDisposable
        {
            IDisposable resource;
            if (!resources.TryGetValue(relativePath, out resource))
            {
                IResourceLoader loader = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a == typeof(IResourceLoader).Assembly || a.GetReferencedAssemblies().Any(n => n.Name == "RalviRel.Algae"))
                    .SelectMany(a => a.GetTypes())
                    .Where(t => typeof(IResourceLoader).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract)
                    .Select(t => (IResourceLoader)Activator.CreateInstance(t))
                    .First(l => l.ResourceType == typeof(T));

                using (Stream stream = OpenStream(relativePath))
                {
                    resource = loader.LoadResource(stream, new ResourceLoadData { GraphicsDevice = graphicsDevice, Data = data });
                }
                resources.Add(relativePath, resource);
                paths.AddOrUpdate(resource, relativePath);
            }
            return (T)resource;
        }

        /// <summary>
        /// Disposes every resource loaded and forgets it.
        /// </summary>
        public void Clear()
        {
            foreach (IDisposable resource in resources.Values)
            {
                resource.Dispose();
            }
            resources.Clear();
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
