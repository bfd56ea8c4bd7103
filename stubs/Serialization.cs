// Stands in for the Unity engine's serialization: what loading a scene or a prefab, and copying one, do to a component's fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Serialization
    {
        /// <summary>The public and [SerializeField] fields of the type and its bases.</summary>
        public static IEnumerable<FieldInfo> Fields(Type type)
        {
            // Fields marked [NonSerialized] are not left out here, unlike Unity, which does not
            // serialize a public field that carries that attribute.
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly)
                        yield return field;
        }

        static bool IsSerializableStruct(Type type)
        {
            return type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>Null arrays, lists and strings become empty, as loading leaves none null.</summary>
        public static void FillEmpty(object target)
        {
            foreach (var field in Fields(target.GetType()))
            {
                var type = field.FieldType;
                var value = field.GetValue(target);
                if (value == null && type == typeof(string)) field.SetValue(target, "");
                else if (value == null && type.IsArray) field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (value == null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) field.SetValue(target, Activator.CreateInstance(type));
                else if (IsSerializableStruct(type))
                {
                    FillEmpty(value);
                    field.SetValue(target, value);
                }
            }
        }

        /// <summary>Copies the serialized fields, pointing references found in the map at their copies.</summary>
        public static void Copy(object source, object destination, Dictionary<Object, Object> map)
        {
            foreach (var field in Fields(source.GetType()))
                field.SetValue(destination, CopyValue(field.GetValue(source), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : o;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            // A plain [Serializable] class held in a field is returned as the same reference here,
            // so the copy shares it with the source, unlike Unity's Instantiate, which gives the
            // copy its own instance.
            if (value != null && IsSerializableStruct(value.GetType())) Copy(value, value, map);
            return value;
        }

        /// <summary>Sets a serialized field by its name, as a scene's saved values do.</summary>
        public static void Set(object target, string fieldName, object value)
        {
            var field = Fields(target.GetType()).FirstOrDefault(f => f.Name == fieldName)
                ?? throw new ArgumentException(target.GetType().Name + " has no serialized field " + fieldName);
            if (value is int mask && field.FieldType == typeof(LayerMask)) value = (LayerMask)mask;
            else if (value is IConvertible && field.FieldType.IsPrimitive) value = Convert.ChangeType(value, field.FieldType);
            field.SetValue(target, value);
        }
    }
}
