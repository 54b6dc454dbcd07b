// Stand-in for the maker's RalviRel.Algae engine, written from the project's calls: fonts and text.
// No glyphs are drawn; the printer records the text written on the device.
using System;
using System.IO;
using RalviRel.Algae.Resources;

namespace RalviRel.Algae.Graphics
{
    public class Font : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Loads a font; any file is accepted, since no glyphs are drawn.
    /// </summary>
    public class FontResourceLoader : IResourceLoader
    {
        public Type ResourceType
        {
            get { return typeof(Font); }
        }

        public IDisposable LoadResource(Stream stream, ResourceLoadData data)
        {
            return new Font();
        }

        public IDisposable CreateDefaultResource(ResourceLoadData data)
        {
            return new Font();
        }
    }

    public class FontPrinter : IDisposable
    {
        private GraphicsDevice graphicsDevice;
        private Matrix projection = Matrix.Identity;
        private Matrix view = Matrix.Identity;

        public FontPrinter(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
        }

        public void SetProjection(Matrix projection)
        {
            this.projection = projection;
        }

        public void SetView(Matrix view)
        {
            this.view = view;
        }

        public void Write(Font font, Vector2 position, float scale, Color color, string text)
        {
            graphicsDevice.TextCalls.Add(new TextCall { Projection = projection, View = view, Text = text });
        }

        public void Dispose()
        {
        }
    }
}
