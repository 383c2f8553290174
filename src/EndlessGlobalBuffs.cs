// The six EndlessGlobal*Buff classes (HP, settle score, gold, settle exp, kill-boss score and
// energy +1) live in ItemSkill_Endless.cs, the fuller copy: the settle buffs write their bonus to
// the BattleResultModel that the settlement reads, and the info panel is refreshed by
// GameScene.SetEndlessGlobalBuffInfo from EndlessBuyBuff.
