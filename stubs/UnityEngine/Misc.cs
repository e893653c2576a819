// Stand-in for Unity's Debug log and inspector attributes; not Unity's code.
using System;

namespace UnityEngine;

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute
{
}

public sealed class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header)
    {
    }
}

public sealed class SpaceAttribute : Attribute
{
}

public sealed class RangeAttribute : Attribute
{
    public RangeAttribute(float min, float max)
    {
    }
}

public sealed class ContextMenu : Attribute
{
    public ContextMenu(string itemName)
    {
    }
}
