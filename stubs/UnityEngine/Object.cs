// Stand-in for Unity's UnityEngine.Object (null checks, cloning, destroying, finding); not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

public class Object
{
    internal bool b_Destroyed;

    public virtual string name { get; set; } = "";

    #region Unity null
    private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.b_Destroyed;

    /// <summary>
    /// A destroyed object equals null, as in Unity.
    /// </summary>
    public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);
    public override bool Equals(object other) => other == null ? IsNull(this) : other is Object o && this == o;
    public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
    public override string ToString() => name + " (" + GetType().FullName + ")";
    #endregion

    #region Destroy and find
    /// <summary>
    /// Takes effect at the end of the frame in which the delay is over (the next frame when
    /// called between frames).
    /// </summary>
    public static void Destroy(Object obj, float t = 0f)
    {
        if (!IsNull(obj))
        {
            Engine.List_Destroys.Add((obj, Time.timeAsDouble + t));
        }
    }

    /// <summary>
    /// Takes effect at once, as the end-of-frame pass of Destroy does.
    /// </summary>
    public static void DestroyImmediate(Object obj)
    {
        if (!IsNull(obj))
        {
            Engine.DestroyNow(obj);
        }
    }

    public static void DontDestroyOnLoad(Object target)
    {
        GameObject go = target as GameObject ?? ((Component)target).gameObject;
        go.transform.root.gameObject.b_DontDestroy = true;
    }

    /// <summary>
    /// Objects, or components on objects, that are in the scene and active in hierarchy.
    /// </summary>
    public static T[] FindObjectsOfType<T>() where T : Object
    {
        List<T> list = new List<T>();
        foreach (GameObject go in Engine.List_Objects)
        {
            if (go.activeInHierarchy)
            {
                list.AddRange(go is T found ? new[] { found } : go.GetComponents<T>());
            }
        }
        return list.ToArray();
    }
    #endregion

    #region Instantiate
    public static T Instantiate<T>(T original) where T : Object => Clone(original, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent);

    /// <summary>
    /// Copies the original's object with its children and components, remapping references
    /// into the copied hierarchy. The copy enters the scene and wakes as a new object would; it
    /// keeps the original's world place, or its local place under a given parent.
    /// </summary>
    private static T Clone<T>(T original, Transform parent) where T : Object
    {
        Dictionary<Object, Object> map = new Dictionary<Object, Object>();
        GameObject source = original as GameObject ?? (original as Component)?.gameObject;
        if (source == null)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, map);
            copy.name = original.name + "(Clone)";
            return (T)copy;
        }
        GameObject root = CloneTree(source, map);
        foreach (KeyValuePair<Object, Object> pair in map)
        {
            if (pair.Key is Component && !(pair.Key is Transform))
            {
                CopyFields(pair.Key, pair.Value, map);
            }
        }
        root.name = source.name + "(Clone)";
        if (parent == null)
        {
            root.transform.localPosition = source.transform.position;
            root.transform.localRotation = source.transform.rotation;
        }
        root.transform.SetParent(parent, false);
        root.SetLive(true);
        return (T)map[original];
    }

    private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
    {
        GameObject copy = new GameObject(source.name, false) { tag = source.tag, layer = source.layer, b_Active = source.b_Active };
        Transform from = source.transform, to = copy.transform;
        to.localPosition = from.localPosition;
        to.localRotation = from.localRotation;
        map[source] = copy;
        map[from] = to;
        foreach (Component c in source.List_Components)
        {
            if (!(c is Transform))
            {
                Component nc = copy.AddComponent(c.GetType());
                if (c is Behaviour b)
                {
                    ((Behaviour)nc).enabled = b.enabled;
                }
                map[c] = nc;
            }
        }
        foreach (Transform child in from.List_Children)
        {
            Transform t = CloneTree(child.gameObject, map).transform;
            t.m_Parent = to;
            to.List_Children.Add(t);
        }
        return copy;
    }

    /// <summary>
    /// Copies the fields declared below the engine's base classes; delegates are left as the
    /// constructor made them.
    /// </summary>
    private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
    {
        for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!typeof(Delegate).IsAssignableFrom(f.FieldType))
                {
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }
    }

    /// <summary>
    /// Objects map to their copies (others stay shared); arrays, lists, dictionaries and
    /// [Serializable] classes are copied.
    /// </summary>
    private static object CopyValue(object value, Dictionary<Object, Object> map)
    {
        switch (value)
        {
            case Object o:
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            case Array array:
                Array newArray = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return newArray;
            case IList list when list.GetType().IsGenericType:
                IList newList = (IList)Activator.CreateInstance(list.GetType());
                foreach (object item in list)
                {
                    newList.Add(CopyValue(item, map));
                }
                return newList;
            case IDictionary dic:
                IDictionary newDic = (IDictionary)Activator.CreateInstance(dic.GetType());
                foreach (DictionaryEntry e in dic)
                {
                    newDic[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                }
                return newDic;
            case null:
            case string:
            case ValueType:
                return value;
        }
        if (!value.GetType().IsDefined(typeof(SerializableAttribute), false))
        {
            return value;
        }
        object copy = RuntimeHelpers.GetUninitializedObject(value.GetType());
        CopyFields(value, copy, map);
        return copy;
    }
    #endregion
}
