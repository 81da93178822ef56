// Stand-in for what a scene's UI would hold: the concrete component a field of an abstract UI type gets as a blank placeholder.
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    static class UISetup
    {
#pragma warning disable CA2255 // a module initializer in a library is what is wanted here: the mapping must exist before any scene loads
        [ModuleInitializer]
        internal static void MapAbstractTypes()
        {
            Placeholders.MapAbstract(typeof(Graphic), typeof(Image));
            Placeholders.MapAbstract(typeof(MaskableGraphic), typeof(Image));
            Placeholders.MapAbstract(typeof(Selectable), typeof(Button));
            Placeholders.MapAbstract(typeof(LayoutGroup), typeof(VerticalLayoutGroup));
            Placeholders.MapAbstract(typeof(HorizontalOrVerticalLayoutGroup), typeof(VerticalLayoutGroup));
            Placeholders.MapAbstract(typeof(BaseMeshEffect), typeof(Outline));
            Placeholders.MapAbstract(typeof(BaseRaycaster), typeof(GraphicRaycaster));
            // A UIBehaviour field in a prefab (e.g. a tap blocker) is in practice an Image that catches pointer events.
            Placeholders.MapAbstract(typeof(UIBehaviour), typeof(Image));
        }
#pragma warning restore CA2255
    }
}
