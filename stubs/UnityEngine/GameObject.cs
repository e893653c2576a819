// Stand-in for Unity's GameObject (components, activity, tags, messages); not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal readonly List<Component> List_Components = new List<Component>();
    internal bool b_Active = true;
    /// <summary>
    /// A prefab or placeholder asset: not in the scene, its scripts never wake.
    /// </summary>
    internal bool b_Asset;
    internal bool b_DontDestroy;

    public string tag { get; set; } = "Untagged";
    public int layer { get; set; }
    public Transform transform { get; }
    public GameObject gameObject => this;

    public GameObject(string name = "New Game Object") : this(name, true)
    {
    }

    internal GameObject(string name, bool live)
    {
        this.name = name;
        transform = new Transform { m_GameObject = this };
        List_Components.Add(transform);
        b_Asset = !live;
        if (live)
        {
            Engine.List_Objects.Add(this);
        }
    }

    internal bool IsLive => !b_Asset && !b_Destroyed;

    #region Activity
    public bool activeSelf => b_Active;
    public bool activeInHierarchy => b_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        bool was = activeInHierarchy;
        b_Active = value;
        Engine.ActiveChanged(this, was);
    }

    /// <summary>
    /// This object, then its descendants depth first; with activeOnly, children that are
    /// inactive themselves are left out with their subtrees.
    /// </summary>
    internal IEnumerable<GameObject> Tree(bool activeOnly)
    {
        yield return this;
        foreach (Transform child in transform.List_Children.ToArray())
        {
            if (!activeOnly || child.gameObject.b_Active)
            {
                foreach (GameObject go in child.gameObject.Tree(activeOnly))
                {
                    yield return go;
                }
            }
        }
    }

    /// <summary>
    /// Moves a hierarchy into the scene, where it wakes, or out of it to serve as an asset.
    /// </summary>
    internal void SetLive(bool live)
    {
        foreach (GameObject go in Tree(false))
        {
            go.b_Asset = !live;
            Engine.List_Objects.Remove(go);
            if (live)
            {
                Engine.List_Objects.Add(go);
            }
        }
        Engine.ActiveChanged(this, false);
    }
    #endregion

    #region Components
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        Component c = (Component)Activator.CreateInstance(type, true);
        c.m_GameObject = this;
        // As Unity's serializer does, serialized arrays and lists start empty, not null.
        for (Type t = type; t != typeof(Object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(c) == null && (f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
                }
            }
        }
        List_Components.Add(c);
        if (c is MonoBehaviour mb)
        {
            Engine.Wake(mb);
        }
        return c;
    }

    public T GetComponent<T>()
    {
        T[] all = GetComponents<T>();
        return all.Length > 0 ? all[0] : default;
    }

    public Component GetComponent(Type type) => List_Components.Find(type.IsInstanceOfType);

    public T[] GetComponents<T>() => List_Components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();

    /// <summary>
    /// Depth first over this object and its children; inactive objects are skipped unless
    /// includeInactive.
    /// </summary>
    public T GetComponentInChildren<T>(bool includeInactive = false)
    {
        T[] all = GetComponentsInChildren<T>(includeInactive);
        return all.Length > 0 ? all[0] : default;
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        List<T> list = new List<T>();
        if (includeInactive || activeInHierarchy)
        {
            foreach (GameObject go in Tree(!includeInactive))
            {
                list.AddRange(go.GetComponents<T>());
            }
        }
        return list.ToArray();
    }

    public T GetComponentInParent<T>()
    {
        T found = GetComponent<T>();
        return found != null || transform.parent == null ? found : transform.parent.gameObject.GetComponentInParent<T>();
    }
    #endregion

    public bool CompareTag(string tag) => this.tag == tag;

    public void SendMessage(string methodName) => Send(methodName, null, false);
    public void SendMessage(string methodName, object value) => Send(methodName, value, true);

    /// <summary>
    /// Calls the method on every MonoBehaviour of an active object, disabled ones included.
    /// </summary>
    private void Send(string methodName, object value, bool hasValue)
    {
        foreach (Component c in List_Components.ToArray())
        {
            if (c is MonoBehaviour mb && !mb.b_Destroyed && activeInHierarchy)
            {
                Engine.Call(mb, methodName, value, hasValue);
            }
        }
    }

    /// <summary>
    /// An active scene object by name, or by a path such as "Root/Child".
    /// </summary>
    public static GameObject Find(string name)
    {
        int slash = name.IndexOf('/');
        if (slash < 0)
        {
            return Engine.List_Objects.Find(go => go.name == name && go.activeInHierarchy);
        }
        Transform t = Find(name.Substring(0, slash))?.transform.Find(name.Substring(slash + 1));
        return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
    }
}
