using UnityEngine;

/// <summary>
/// The pointer (mouse button 0 or the first touch).
/// </summary>
public static class RawInput
{
    /// <summary>True on the frame the pointer goes down.</summary>
    public static bool IsPressed()
    {
        return Input.GetMouseButtonDown(0);
    }

    /// <summary>True while the pointer is held down.</summary>
    public static bool IsPressing()
    {
        return Input.GetMouseButton(0);
    }
}
