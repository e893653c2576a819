using System;

/// <summary>
/// A tourist of the museum; Key is the name of its object in the scene.
/// </summary>
[Serializable]
public class TouristConfig
{
    public string Key;
}
