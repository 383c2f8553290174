/// <summary>
/// Behaviour catalogue of the boss preview: Catalog13 is the boss attacking in place.
/// </summary>
public class SMCreator
{
    public enum AircraftBehaviorCatalog
    {
        Catalog13 = BasicBossBehaviors.ATTACK,
    }
}
