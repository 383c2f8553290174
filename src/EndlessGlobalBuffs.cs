using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stacks multiplicatively with EndlessHPBuff on the same HpIncrease: 10% and 20% give 1.1 × 1.2 =
/// 1.32.
/// </summary>
public class EndlessGlobalHPBuff : EndlessGlobalBuff
{

    public EndlessGlobalHPBuff(Actor a) : base(a) { }

    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        SuperMan superman = (SuperMan)target;
        mIncrease = 1 + Percent * 0.01f;
        superman.HpIncrease *= mIncrease;
        InitializationPanel();
    }

    public override bool Remove()
    {
        SuperMan superman = (SuperMan)Target;
        superman.HpIncrease /= mIncrease;
        return base.Remove();
    }
}

/// <summary>
/// The settle score, gold and exp buffs only derive mIncrease here. Nothing on the fighter changes,
/// so Remove has nothing to undo.
/// </summary>
public class EndlessGlobalSettleScoreBuff : EndlessGlobalBuff
{

    public EndlessGlobalSettleScoreBuff(Actor a) : base(a) { }

    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        SuperMan superman = (SuperMan)target;
        mIncrease = 1 + Percent * 0.01f;
        InitializationPanel();
    }

    public override bool Remove()
    {
        SuperMan superman = (SuperMan)Target;
        return base.Remove();
    }
}

public class EndlessGlobalGoldBuff : EndlessGlobalBuff
{

    public EndlessGlobalGoldBuff(Actor a) : base(a) { }


    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        SuperMan superman = (SuperMan)target;
        mIncrease = 1 + Percent * 0.01f;
        InitializationPanel();
    }

    public override bool Remove()
    {
        SuperMan superman = (SuperMan)Target;
        return base.Remove();
    }
}

public class EndlessGlobalSettleExpBuff : EndlessGlobalBuff
{

    public EndlessGlobalSettleExpBuff(Actor a) : base(a) { }
    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        mIncrease = 1 + Percent * 0.01f;
        InitializationPanel();
    }

    public override bool Remove()
    {
        return base.Remove();
    }
}

public class EndlessGlobalKillBossScoreBuff : EndlessGlobalBuff
{

    public EndlessGlobalKillBossScoreBuff(Actor a) : base(a) { }
    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        SuperMan superman = (SuperMan)target;
        mIncrease = 1 + Percent * 0.01f;
        // Paired with SubMultipleBossScore, which must receive the same factor.
        superman.AddMultipleBossScore(mIncrease);
        InitializationPanel();
    }

    public override bool Remove()
    {
        SuperMan superman = (SuperMan)Target;
        superman.SubMultipleBossScore(mIncrease);
        return base.Remove();
    }
}

/// <summary>
/// Changes nothing on the fighter; only the panel is initialised.
/// </summary>
public class EndlessGlobalEnergyOnePointBuff : EndlessGlobalBuff
{
    public EndlessGlobalEnergyOnePointBuff(Actor a) : base(a) { }
    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        InitializationPanel();
    }

    public override bool Remove()
    {
        return base.Remove();
    }
}
