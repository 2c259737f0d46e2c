/*
 * Declares an empty visual element type that adds no behaviour of its own.
 */
using UnityEngine.UIElements;

namespace VisualElements
{
    public class ToolbarElement : VisualElement
    {
    }
}
