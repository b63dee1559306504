// Stand-in for the Unity engine: objects, their lifetime, Instantiate and the serialized-field rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        private static bool IsNull(Object o) => o is null || o.destroyed;
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => Serializer.Instantiate(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Serializer.Instantiate(original, position, rotation);

        /// <summary>Carried out at the end of the frame in which the delay runs out.</summary>
        public static void Destroy(Object obj, float t = 0f) => Engine.destroyQueue.Add((obj, Time.time + t));

        /// <summary>The live components of that type in the scene, on active objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(o => o.InScene && o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).ToArray();

        /// <summary>Kept when Engine.LoadScene clears the scene; on a child it does nothing of its own.</summary>
        public static void DontDestroyOnLoad(Object target) =>
            ((target as GameObject) ?? ((Component)target).gameObject).dontDestroyOnLoad = true;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // Unity's CreateInstance calls Awake and OnEnable on the new object; this stub calls
            // neither and only fills serialized defaults.
            var instance = (T)Activator.CreateInstance(typeof(T), true);
            Serializer.FillDefaults(instance, 0);
            return instance;
        }
    }

    public static class Resources
    {
        public static T[] LoadAll<T>(string path) where T : Object =>
            Engine.resources.Where(r => r.path == path).Select(r => r.asset).OfType<T>().ToArray();
    }

    /// <summary>What Unity's serializer does: which fields it keeps, how Instantiate copies them, and the defaults it fills in.</summary>
    internal static class Serializer
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static T Instantiate<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            // A ScriptableObject passed here fails the cast to Component and throws, unlike Unity,
            // whose Instantiate copies ScriptableObjects too.
            var source = (original as GameObject) ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copies = new List<(Component from, Component to)>();
            var root = CloneTree(source, null, map, copies);
            root.name = source.name + "(Clone)";
            foreach (var (from, to) in copies)
            {
                CopyFields(from, to, map);
                FillDefaults(to, 0);
            }
            if (position.HasValue)
            {
                root.transform.position = position.Value;
                root.transform.rotation = rotation.Value;
            }
            Engine.Sync(root);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> copies)
        {
            var go = new GameObject(source.name) { layer = source.layer, active = source.activeSelf };
            go.transform.Attach(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var component in source.components.Where(c => c is not Transform))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.owner = go;
                go.components.Add(copy);
                map[component] = copy;
                copies.Add((component, copy));
            }
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, go.transform, map, copies);
            return go;
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached))
                return cached;
            var fields = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && IsSerializable(f.FieldType)));
            }
            return fieldCache[type] = fields.ToArray();
        }

        private static bool IsSerializable(Type type)
        {
            if (typeof(Delegate).IsAssignableFrom(type))
                return false;
            // Every value type passes here, unlike Unity, which keeps only primitives, enums, its
            // built-in structs and [Serializable] structs.
            if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                return true;
            // Nested collections such as int[][] or List<List<int>> pass this recursive check,
            // unlike Unity, which does not serialize them.
            if (type.IsArray)
                return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(type.GetGenericArguments()[0]);
            return IsSerializableClass(type);
        }

        private static bool IsSerializableClass(Type type) =>
            type.IsClass && !type.IsAbstract && (type.Attributes & TypeAttributes.Serializable) != 0 && type.Namespace?.StartsWith("System") != true;

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var field in SerializedFields(from.GetType()))
                field.SetValue(to, CopyValue(field.GetValue(from), map));
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var copy) ? copy : obj;
                case string:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                        newList.Add(CopyValue(item, map));
                    return newList;
            }
            if (value.GetType().IsValueType)
                return value;
            var instance = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, instance, map);
            return instance;
        }

        /// <summary>No serialized list, array, string or serializable class is left null; object references are.</summary>
        internal static void FillDefaults(object target, int depth)
        {
            // Filling stops after eight levels (depth 0 to 7), whereas Unity's serializer allows
            // ten.
            if (depth > 7)
                return;
            foreach (var field in SerializedFields(target.GetType()))
            {
                var type = field.FieldType;
                if (type.IsValueType || typeof(Object).IsAssignableFrom(type))
                    continue;
                var value = field.GetValue(target);
                if (value == null)
                {
                    value = type == typeof(string) ? "" : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type, true);
                    field.SetValue(target, value);
                }
                if (value is IList list)
                {
                    foreach (var item in list)
                        if (item != null && IsSerializableClass(item.GetType()) && item is not Object)
                            FillDefaults(item, depth + 1);
                }
                else if (value is not string)
                    FillDefaults(value, depth + 1);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    /// <summary>
    /// These attributes drop their arguments, unlike Unity, where Header, Tooltip, Range, Min and
    /// Space keep them in public fields such as header, min and max.
    /// </summary>
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public class MinAttribute : PropertyAttribute { public MinAttribute(float min) { } }
    public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height = 8f) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type[] types;
        /// <summary>
        /// Any number of types is accepted here, unlike Unity, whose constructors take one to three
        /// types and keep them in separate fields.
        /// </summary>
        public RequireComponent(params Type[] types) { this.types = types; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
