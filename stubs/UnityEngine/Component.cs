// Stand-in for Unity's Component, Behaviour and Transform; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine;

public class Component : Object
{
    internal GameObject m_GameObject;

    public GameObject gameObject => m_GameObject;
    public Transform transform => m_GameObject.transform;

    public override string name
    {
        get => m_GameObject.name;
        set => m_GameObject.name = value;
    }

    public string tag
    {
        get => m_GameObject.tag;
        set => m_GameObject.tag = value;
    }

    public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);
    public T GetComponent<T>() => m_GameObject.GetComponent<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
    public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);
    public void SendMessage(string methodName, object value) => m_GameObject.SendMessage(methodName, value);
}

public class Behaviour : Component
{
    /// <summary>
    /// In this stub, setting enabled only stores the flag, while Unity also calls OnEnable or
    /// OnDisable.
    /// </summary>
    public bool enabled { get; set; } = true;
}

/// <summary>
/// Keeps local values; position and rotation read and write world values through the parents.
/// </summary>
public class Transform : Component
{
    internal Transform m_Parent;
    internal readonly List<Transform> List_Children = new List<Transform>();

    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;

    public Vector3 position
    {
        // This stub has no scale, so world position uses only the parents' positions and
        // rotations, while Unity also applies their scale.
        get => m_Parent == null ? localPosition : m_Parent.position + m_Parent.rotation * localPosition;
        set => localPosition = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position);
    }

    public Quaternion rotation
    {
        get => m_Parent == null ? localRotation : m_Parent.rotation * localRotation;
        set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
    }

    public Vector3 up => rotation * Vector3.up;
    public Vector3 right => rotation * Vector3.right;

    #region Hierarchy
    public Transform parent
    {
        get => m_Parent;
        set => SetParent(value, true);
    }

    public Transform root => m_Parent == null ? this : m_Parent.root;
    public int childCount => List_Children.Count;

    public Transform GetChild(int index) => List_Children[index];

    public void SetParent(Transform parent) => SetParent(parent, true);

    public void SetParent(Transform parent, bool worldPositionStays)
    {
        Vector3 pos = position;
        Quaternion rot = rotation;
        bool was = gameObject.activeInHierarchy;
        m_Parent?.List_Children.Remove(this);
        m_Parent = parent;
        parent?.List_Children.Add(this);
        if (worldPositionStays)
        {
            position = pos;
            rotation = rot;
        }
        Engine.ActiveChanged(gameObject, was);
    }

    /// <summary>
    /// A direct child by name, or a descendant by a path such as "a/b"; inactive ones included.
    /// </summary>
    public Transform Find(string path)
    {
        Transform t = this;
        foreach (string part in path.Split('/'))
        {
            t = t.List_Children.Find(c => c.name == part);
            if (t == null)
            {
                return null;
            }
        }
        return t;
    }
    #endregion
}
