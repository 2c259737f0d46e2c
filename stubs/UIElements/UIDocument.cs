// Stand-in for UnityEngine.UIElements.UIDocument, StyleSheet and VectorImage (Unity UI Toolkit): a document's root element
// with the style sheet its panel would apply, a USS style sheet asset, and a vector image asset.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public class UIDocument : MonoBehaviour
    {
        private VisualElement root;

        public StyleSheet styleSheet;

        public VisualElement rootVisualElement => root ??= new VisualElement { styleSheet = styleSheet };
    }

    public class StyleSheet : Object
    {
        public string text = "";

        // The selectors (class names, outermost first) of the rules that set `display: none`.
        internal IEnumerable<string[]> hiddenSelectors()
        {
            foreach (string rule in text.Split('}'))
            {
                string[] parts = rule.Split('{');
                if (parts.Length == 2 && parts[1].Replace(" ", "").Contains("display:none"))
                {
                    string[] classes = parts[0].Split(new[] { ' ', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (classes.Length > 0 && classes.All(c => c.StartsWith(".")))
                    {
                        yield return classes.Select(c => c.Substring(1)).ToArray();
                    }
                }
            }
        }
    }

    public sealed class VectorImage : Object
    {
    }
}
