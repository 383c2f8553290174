/// <summary>
/// Names three kinds of combatant unit as distinct enum values.
/// </summary>
public enum CombatantUnitType
{
    ARMOR,
    SUPERMAN,
    PET
}
