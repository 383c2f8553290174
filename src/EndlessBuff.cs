/// <summary>
/// Base types for endless buffs: Percent is the bought value and mIncrease the factor that
/// subclasses compute; the global variant also keeps the battle result model.
/// </summary>
public class EndlessBuff:Buff
{
    public int Percent;
    protected float mIncrease;            

    public EndlessBuff(Actor a) : base(a) {}

}

public class EndlessGlobalBuff : Buff
{
    public int Percent;
    protected float mIncrease;

    public BattleResultModel brm = GameData.Singleton.BattleResultModel;

    public EndlessGlobalBuff(Actor a) : base(a) { }

}
