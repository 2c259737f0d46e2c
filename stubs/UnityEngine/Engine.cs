// Stand-in for the Unity player loop (Unity engine): the host's Engine.Frame/Reset, the scene registry, lifecycle messages, cloning, destruction; plus Time, Debug, Application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            // Only Awake, Start and Update are ever sent here; Unity also sends OnEnable,
            // OnDisable, FixedUpdate, LateUpdate and OnDestroy, which no behaviour receives in
            // this stub.
            List<MonoBehaviour> behaviours = Scene.ActiveBehaviours();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                Scene.Refresh(behaviour);
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.live && !behaviour.started)
                {
                    behaviour.started = true;
                    Scene.Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.live && behaviour.started)
                {
                    Scene.Call(behaviour, "Update");
                }
            }
            DG.Tweening.DOTween.StandInAdvance(deltaTime);
            UnityEngine.UIElements.VisualElement.StandInAdvanceSchedulers(Time.time);
            Input.EndFrame();
            Scene.DestroyPending();
        }

        public static void Reset()
        {
            foreach (GameObject go in Scene.objects.ToArray())
            {
                if (go && go.transform.parent == null)
                {
                    Scene.DestroyNow(go);
                }
            }
            Scene.objects.Clear();
            Scene.pendingDestroy.Clear();
            Time.Reset();
            Input.Reset();
            Resources.ClearCache();
        }
    }

    internal static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> pendingDestroy = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, List<FieldInfo>> serializedFields = new Dictionary<Type, List<FieldInfo>>();

        internal static List<MonoBehaviour> ActiveBehaviours()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component component in go.components)
                    {
                        if (component is MonoBehaviour behaviour)
                        {
                            behaviours.Add(behaviour);
                        }
                    }
                }
            }
            return behaviours;
        }

        // The most-derived parameterless method of that name, public or not, as Unity sends its messages.
        internal static void Call(MonoBehaviour behaviour, string message)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            // An exception thrown by a message propagates out of Engine.Frame here and the
            // remaining behaviours are skipped; Unity logs the exception and goes on calling the
            // other scripts.
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        // Awake once the object is first active in the scene; live (started and updated) while active and enabled.
        internal static void Refresh(MonoBehaviour behaviour)
        {
            if (behaviour.owner.activeInHierarchy && !behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            behaviour.live = behaviour.owner.activeInHierarchy && behaviour.enabled;
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    Refresh(behaviour);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        // The parameterless constructor, else a one-parameter one with its default argument (or the type's default:
        // the serialized fields copied afterwards carry the real values, as Unity's serialization would).
        internal static Component CreateComponent(Type type)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            ConstructorInfo plain = type.GetConstructor(all, null, Type.EmptyTypes, null);
            if (plain != null)
            {
                return (Component)plain.Invoke(BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            foreach (ConstructorInfo constructor in type.GetConstructors(all))
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                if (parameters.Length == 1)
                {
                    Type parameterType = parameters[0].ParameterType;
                    object value = parameters[0].HasDefaultValue ? parameters[0].DefaultValue : null;
                    if (value == null && parameterType.IsValueType)
                    {
                        value = Activator.CreateInstance(parameterType);
                    }
                    else if (parameterType.IsEnum)
                    {
                        value = Enum.ToObject(parameterType, value);
                    }
                    return (Component)constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, new[] { value }, null);
                }
            }
            throw new MissingMethodException($"{type.Name} has no constructor a component can be created with");
        }

        internal static List<FieldInfo> SerializedFields(Type type)
        {
            if (!serializedFields.TryGetValue(type, out List<FieldInfo> fields))
            {
                fields = new List<FieldInfo>();
                for (Type t = type; t != typeof(Component) && t != null; t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (!field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false) && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
                        {
                            fields.Add(field);
                        }
                    }
                }
                serializedFields[type] = fields;
            }
            return fields;
        }

        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> sources = new List<Component>();
            GameObject root = CloneTree(source, map, sources);
            root.name = source.name + "(Clone)";
            foreach (Component from in sources)
            {
                foreach (FieldInfo field in SerializedFields(from.GetType()))
                {
                    field.SetValue(map[from], CopyValue(field.GetValue(from), map));
                }
            }
            if (parent != null)
            {
                root.transform.AttachTo(parent);
            }
            RefreshTree(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject go = new GameObject(source.name);
            go.layer = source.layer;
            go.SetActive(source.activeSelf);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component component in source.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component clone = CreateComponent(component.GetType());
                go.Attach(clone);
                map[component] = clone;
                sources.Add(component);
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, map, sources).transform.AttachTo(go.transform);
            }
            return go;
        }

        /// <summary>
        /// References to engine objects inside the cloned tree are remapped, and arrays and
        /// List&lt;&gt; are copied; any other reference value ends up shared with the original,
        /// whereas Unity's serialization gives the clone its own copy of serializable class
        /// instances.
        /// </summary>
        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object obj:
                    return map.TryGetValue(obj, out Object clone) ? clone : obj;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(CopyValue(item, map));
                    }
                    return listCopy;
                default:
                    return value;
            }
        }

        /// <summary>
        /// No OnDestroy message is sent here, unlike Unity.
        /// </summary>
        internal static void DestroyNow(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyNow(child.gameObject);
            }
            foreach (Component component in go.components)
            {
                component.destroyed = true;
                if (component is MonoBehaviour behaviour)
                {
                    behaviour.live = false;
                }
            }
            go.transform.DetachFromParent();
            objects.Remove(go);
            go.destroyed = true;
        }

        internal static void DestroyPending()
        {
            GameObject[] marked = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (GameObject go in marked)
            {
                if (go)
                {
                    DestroyNow(go);
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
        }

        internal static void Reset()
        {
            deltaTime = 0;
            time = 0;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard error; Unity sends the message to its Console window and log file.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>
        /// Fixed at false here; Unity returns true when running inside the Editor.
        /// </summary>
        public static bool isEditor => false;
    }
}
