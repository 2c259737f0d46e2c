// Stand-in for UnityEngine.UIElements.UIDocument and VectorImage (Unity UI Toolkit): a document's root element, and a vector image asset.
namespace UnityEngine.UIElements
{
    public class UIDocument : MonoBehaviour
    {
        private VisualElement root;

        public VisualElement rootVisualElement => root ??= new VisualElement();
    }

    public sealed class VectorImage : Object
    {
    }
}
