/*
 * Contract for renderers that RenderManager stores by type; each exposes one Render call.
 */
using RalviRel.Algae;

namespace RalviRel.Fixels.Graphics
{
    public interface IRenderer
    {
        void Render();
    }
}
