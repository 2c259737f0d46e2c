// Stand-in for UnityEngine.Object and EntityId (Unity engine): identity, Unity-style null checks, Instantiate, Destroy, Find and FindObjectsOfType.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct EntityId
    {
        internal ulong value;

        public static ulong ToULong(EntityId entityId) => entityId.value;
    }

    public class Object
    {
        static ulong lastId;
        readonly ulong id = ++lastId;
        string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public EntityId GetEntityId() => new EntityId { value = id };

        public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null) && !exists.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = a, bAlive = b;
            if (!aAlive || !bAlive)
            {
                return aAlive == bAlive;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Scene.Clone(original, parent);

        public static void Destroy(Object obj)
        {
            if (obj)
            {
                // Only GameObjects can be destroyed in this stub: a component passed here fails
                // the cast and throws, whereas Unity's Destroy removes just that component.
                Scene.pendingDestroy.Add((GameObject)obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
            {
                // The same cast applies here, so DestroyImmediate on a component throws, while
                // Unity removes the component at once.
                Scene.DestroyNow((GameObject)obj);
            }
        }

        public static T FindObjectOfType<T>() where T : Object => FindAnyObjectByType<T>();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Scene.objects)
            {
                if (go.activeInHierarchy)
                {
                    found.AddRange(go.GetComponents<T>());
                }
            }
            return found.ToArray();
        }

        public static T FindAnyObjectByType<T>() where T : Object
        {
            foreach (GameObject go in Scene.objects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                T component = go.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            return null;
        }
    }
}
