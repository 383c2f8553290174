/// <summary>
/// Tutorial event ids that are named rather than numbered in the code.
/// </summary>
public static class EventTrigger
{
    /// <summary>Stamina ran out for the first time.</summary>
    public const int ENERGY_OUT = 450;
}
