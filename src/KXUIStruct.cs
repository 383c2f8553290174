/// <summary>
/// Lobby panel ids by their place on screen; panels cast them to int for ShowUI/HideUI/SwitchUI.
/// </summary>
public enum KXUIStruct
{
    MIDDLE = Lobby.TITLE,           //标题栏
    BOTTOM = Lobby.PLAYER_PROPERTY, //玩家属性
    TOP = Lobby.MAIN_MENU,          //主菜单
    SPECIAL = Lobby.MAIN,           //签到之后的主页面
    BT_RIGHT = Lobby.ARMOR_UPGRADE  //提示框右边按钮: 去升级战机
}
