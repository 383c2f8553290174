/// <summary>
/// A pilot, one row of Base-PilotAttribute.csv: Id, Name.
/// </summary>
public class SuperManModel : CombatantUnit, IResolver
{
    public SuperManModel()
    {
        this.CombatantUnitType = global::CombatantUnitType.SUPERMAN;
        this.Attribute = new Attribute();
    }

    public IResolver onLoadCsvToObject(string[] values)
    {
        int index = 0;
        return new SuperManModel
        {
            Id = int.Parse(values[index++]),
            Name = values[index++]
        };
    }
}
