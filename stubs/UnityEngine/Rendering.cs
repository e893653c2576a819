// Stand-in for Unity's camera, screen, animation, particles, lines, gizmos and application state; not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum NetworkReachability
{
    NotReachable,
    ReachableViaCarrierDataNetwork,
    ReachableViaLocalAreaNetwork
}

public enum SystemLanguage
{
    Chinese = 6,
    English = 10,
    ChineseSimplified = 40,
    ChineseTraditional = 41,
    Unknown = 42
}

public static class Application
{
    public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
}

public static class Screen
{
    public static int width { get; set; } = 1080;
    public static int height { get; set; } = 1920;
}

/// <summary>An orthographic camera looking down -z; rotation is ignored.</summary>
public class Camera : Behaviour
{
    public float orthographicSize = 5;

    /// <summary>The first enabled camera tagged "MainCamera" in the scene.</summary>
    public static Camera main => Array.Find(FindObjectsOfType<Camera>(), c => c.enabled && c.gameObject.CompareTag("MainCamera"));

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        Vector3 d = position - transform.position;
        float halfWidth = orthographicSize * Screen.width / Screen.height;
        return new Vector3((d.x / halfWidth + 1) / 2 * Screen.width, (d.y / orthographicSize + 1) / 2 * Screen.height, d.z);
    }
}

public class AnimatorControllerParameter
{
    public string name;
}

/// <summary>Keeps the parameters set on it, for a host to read; a trigger stays set once set.</summary>
public class Animator : Behaviour
{
    private List<string> List_Parameters = new List<string>();
    private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
    private Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
    private Dictionary<string, bool> m_Triggers = new Dictionary<string, bool>();

    /// <summary>The parameters declared by a host with AddParameter.</summary>
    public AnimatorControllerParameter[] parameters => List_Parameters.ConvertAll(n => new AnimatorControllerParameter { name = n }).ToArray();

    public void AddParameter(string name)
    {
        List_Parameters.Add(name);
    }

    public void SetFloat(string name, float value)
    {
        m_Floats[name] = value;
    }

    public float GetFloat(string name)
    {
        return m_Floats.GetValueOrDefault(name);
    }

    public void SetBool(string name, bool value)
    {
        m_Bools[name] = value;
    }

    public bool GetBool(string name)
    {
        return m_Bools.GetValueOrDefault(name);
    }

    public void SetTrigger(string name)
    {
        m_Triggers[name] = true;
    }

    public bool GetTrigger(string name)
    {
        return m_Triggers.GetValueOrDefault(name);
    }
}

public class Animation : Behaviour
{
    public bool isPlaying { get; private set; }

    public bool Play()
    {
        return isPlaying = true;
    }

    public void Stop()
    {
        isPlaying = false;
    }
}

public class ParticleSystem : Component
{
    private float m_Duration = 1;

    public MainModule main => new MainModule(this);

    /// <summary>Like Unity's: a struct that writes through to its system (var m = ps.main; m.duration = 2;).</summary>
    public struct MainModule
    {
        private readonly ParticleSystem m_System;

        internal MainModule(ParticleSystem system)
        {
            m_System = system;
        }

        public float duration
        {
            get => m_System.m_Duration;
            set => m_System.m_Duration = value;
        }
    }
}

public class LineRenderer : Component
{
    private List<Vector3> List_Positions = new List<Vector3>();

    public int positionCount
    {
        get => List_Positions.Count;
        set
        {
            if (value < List_Positions.Count)
            {
                List_Positions.RemoveRange(value, List_Positions.Count - value);
            }
            while (List_Positions.Count < value)
            {
                List_Positions.Add(Vector3.zero);
            }
        }
    }

    public void SetPosition(int index, Vector3 position)
    {
        List_Positions[index] = position;
    }

    public Vector3 GetPosition(int index)
    {
        return List_Positions[index];
    }
}

/// <summary>Records what is drawn, in world space (Gizmos.matrix applied), for a host to read.</summary>
public static class Gizmos
{
    public static Color color = Color.white;
    public static Matrix4x4 matrix = Matrix4x4.identity;

    public static readonly List<(Vector3 from, Vector3 to, Color color)> Lines = new List<(Vector3, Vector3, Color)>();
    /// <summary>The centre is moved by the matrix; the size is kept as given.</summary>
    public static readonly List<(Vector3 center, Vector3 size, Color color)> Cubes = new List<(Vector3, Vector3, Color)>();
    public static readonly List<(Vector3 center, string name, bool allowScaling)> Icons = new List<(Vector3, string, bool)>();

    public static void DrawLine(Vector3 from, Vector3 to)
    {
        Lines.Add((matrix.MultiplyPoint(from), matrix.MultiplyPoint(to), color));
    }

    public static void DrawWireCube(Vector3 center, Vector3 size)
    {
        Cubes.Add((matrix.MultiplyPoint(center), size, color));
    }

    public static void DrawIcon(Vector3 center, string name, bool allowScaling = true)
    {
        Icons.Add((matrix.MultiplyPoint(center), name, allowScaling));
    }

    /// <summary>Empties the lists and sets color and matrix back to white and identity.</summary>
    public static void Clear()
    {
        Lines.Clear();
        Cubes.Clear();
        Icons.Clear();
        color = Color.white;
        matrix = Matrix4x4.identity;
    }
}
