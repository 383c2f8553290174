/// <summary>
/// Lobby panel ids the battle result screen shows or switches to, cast to int.
/// </summary>
public enum UIType
{
    __1 = Lobby.TITLE,                  //标题栏
    _TREASUREBOX = Lobby.PLAYER_PROPERTY,
    _ADVENTURE = Lobby.MAIN,
    _ENDLESSMODE = Lobby.ENDLESS_MODE,
    _BOSSMODE = Lobby.BOSS_MODE,
    _ARMOR = Lobby.ARMOR_UPGRADE,
    _PET = Lobby.PET_UPGRADE,
    _STORYSTAGE = Lobby.STAGE_SELECT
}
