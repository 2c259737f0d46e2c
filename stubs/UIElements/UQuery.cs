// Stand-in for UnityEngine.UIElements UQuery (Unity UI Toolkit): Q/Query by type, name and class over an element and its descendants.
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public static class UQueryExtensions
    {
        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
        {
            var all = e.Query<T>(name, className).ToList();
            return all.Count > 0 ? all[0] : null;
        }

        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
        {
            return new UQueryBuilder<T>(e, name, className);
        }
    }

    public struct UQueryBuilder<T> where T : VisualElement
    {
        private readonly VisualElement root;
        private readonly string name;
        private readonly string className;

        internal UQueryBuilder(VisualElement root, string name, string className)
        {
            this.root = root;
            this.name = name;
            this.className = className;
        }

        public List<T> ToList()
        {
            var found = new List<T>();
            collect(root, found);
            return found;
        }

        private void collect(VisualElement e, List<T> found)
        {
            if (e is T t && (name == null || e.name == name) && (className == null || e.ClassListContains(className)))
            {
                found.Add(t);
            }
            foreach (var child in e.Children())
            {
                collect(child, found);
            }
        }
    }

    /// <summary>
    /// Empty here; Unity's UxmlFactory creates the element when UXML names it.
    /// </summary>
    public class UxmlFactory<TCreatedType> where TCreatedType : VisualElement, new()
    {
    }
}
