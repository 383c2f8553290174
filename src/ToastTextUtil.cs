/*
 * Text for toasts: constant messages, builders that format reward lines, and a list of loading
 * tips from which GetToastString returns one at random. Strings use NGUI bracketed hex color codes
 * such as [ffff00], which apply to the text that follows. Some contain {0} for string.Format and
 * \n for line breaks.
 */
using System.Collections.Generic;

public class ToastTextUtil
{
    public const string TOAST_PURCHASE_COMMON_TEXT = "购买成功，让我们继续战斗吧！";
    public const string TOAST_PURCHASE_STAMINA_TEXT = "购买成功,尽情的享受打飞机吧...";
    /// <summary>
    /// Must go through string.Format with one argument before display; shown raw, the {0} appears
    /// literally.
    /// </summary>
    public const string TOAST_ORDER_COUNT_TEXT = "前一个订单还在结算中，请等待{0}秒。";
    public const string TOAST_PURCHASE_COIN_TEXT = "购买成功！\n金币x[ffff00]{0}";
    public const string TOAST_DIAMOND_INSUFFICIENT_TEXT = "钻石不足。";
    public const string TOAST_COIN_INSUFFICIENT_TEXT = "金币不足。";
    public const string TOAST_STAMAIN_INSUFFICIENT_TEXT = "体力不足。";
    public const string TOAST_EXP_INSUFFICIENT_TEXT = "经验卡不足。";
    public const string TOAST_LEVEL_MAX_TEXT = "你已经满级了，耶~";
    public const string TOAST_SKILL_UPGRADE_SUCCESS_TEXT = "必杀技升级成功。";
    public const string TOAST_COMBAT_INSUFFICIENT_TEXT = "宝贝龙战力不足，请升级或选择其他宝贝龙。";
    public const string TOAST_CHALLENGE_NUM_INSUFFICIENT_TEXT = "今日挑战次数已用完，可去商店购买古龙徽章或明日再来^_^";
    /// <summary>
    /// A leading color code colors the whole message.
    /// </summary>
    public const string TOAST_CONGRATULATION_BECOME_VIP_TEXT = "[ffff00]恭喜你成为月卡用户，耶^_^";
    public const string TOAST_YOU_ARE_NOT_VIP_TEXT = "你还不是月卡用户，请去商店购买月卡礼包。";
    public const string TOAST_YOU_ARE_ALREADY_VIP_TEXT = "[ffff00]你已经是月卡用户了，耶~";
    public const string TOAST_MISSION_COMPLETE_NOTIFY_TEXT = "[FFFFFF]有新的[ffff00]奖励[FFFFFF]可领取，快去[ffff00]任务[FFFFFF]界面看看吧！";
    public const string TOAST_GIFT_CODE_IS_NULL_TEXT = "[ff0000]兑换码不能为空！";
    public const string TOAST_GIFT_CODE_CLIENT_EXCEPTION = "[ff0000]兑换失败，客户端异常！";
    public const string TOAST_GIFT_CODE_NETWORK_EXCEPTION = "[ff0000]兑换失败，网络异常！";
    public const string TOAST_GIFT_CODE_IS_ERROR = "[ff0000]该兑换码错误！";
    public const string TOAST_GIFT_CODE_IS_USED1 = "[ff0000]该兑换码不可重复使用！";
    public const string TOAST_GIFT_CODE_IS_USED2 = "[ff0000]该兑换码已被使用！";
    public const string TOAST_PURCHASE_XINGXIANG_LILIANG_TEXT = "购买成功!\n使用之后，宝贝龙可以进化为铠甲兽龙形态";
    public const string TOAST_PURCHASE_DOULONG_SHOUHUANG_TEXT = "购买成功!\n当前角色失败后，其他已购角色接力出场";
    public const string TOAST_PURCHASE_GULONG_HUIZHANG_TEXT = "购买成功!\n每天额外挑战BOSS次数+1";
    public const string TOAST_COMING_SOON_TEXT = "新的挑战，敬请期待！";

    /// <summary>
    /// 购买成功，你获得了。
    /// </summary>
    /// <param name="name"></param>
    /// <param name="qty"></param>
    /// <returns></returns>
    public static string TOAST_COMMON_REWARD(string name, int qty) 
    {
		// Concatenates three colored parts: the prefix in 00c6ff, the name in ffffff and the
		// quantity in ffff00. qty uses its default ToString.
		return "[00c6ff]获得普通奖励 [ffffff]" + name + " x[ffff00]" + qty;
	}

    /// <summary>
    /// 购买成功，你获得了。
    /// </summary>
    /// <param name="name"></param>
    /// <param name="qty"></param>
    /// <returns></returns>
    public static string TOAST_VIP_REWARD(string name, int qty) 
    {
		return "[ffde00]月卡专属奖励 [ffffff]" + name + " x[ffff00]" + qty;
	}

    /// <summary>
    /// 购买成功，你获得了。
    /// </summary>
    /// <param name="name"></param>
    /// <param name="qty"></param>
    /// <returns></returns>
    public static string TOAST_MISSON_GET_REWARD(string name, int qty)
    {
        // There is no space before x, so name Gem and qty 3 give [ffffff]Gemx[ffff00]3.
        return "[ffffff]" + name + "x[ffff00]" + qty;
    }
    /// <summary>
    /// 领取今天的月卡福利。
    /// </summary>
    /// <param name="diamondQty"></param>
    /// <param name="leftDay"></param>
    /// <returns></returns>
    public static string TOAST_VIP_GET_REWARD(int diamondQty, string leftDay) 
    {
        // leftDay is a string and is inserted exactly as given.
        return "你已经获得今天的月卡福利：钻石[ffff00]x" + diamondQty + "\n[ffffff]还可继续领取：[ffff00]" + leftDay + "[ffffff]天";
	}



	/// <summary>
	/// An instance field, so each ToastTextUtil object fills and keeps its own tip list.
	/// </summary>
	public List<string> LoadingToast = new List<string>();

	public string GetToastString()
    {
		//每次随机返回一条Toast
		if(LoadingToast.Count == 0)
        {
			// The defaults are added only while the list is empty, so tips added by other code
			// before the first call take their place.
			LoadingToast.Add("开心铁拳是全屏范围攻击，可以帮你消除敌人的子弹，并且扫清路上的敌人。");
			LoadingToast.Add("甜心泡泡可以封印所有的敌人的弹幕，泡泡消失的时候，还会产生伤害。");
			LoadingToast.Add("粗心飞弹也是全屏范围攻击，大量导弹对所有的敌人进行无差别攻击，酷！");
			LoadingToast.Add("花心磁力产生一个黑洞引力场，将敌人与子弹统统吸入，并产生伤害，帅！");
			LoadingToast.Add("小心分身召唤出5个分身，从下至上攻击敌人，分身还可以抵挡子弹，嗯！");
			LoadingToast.Add("神秘人试炼，每隔一段时间，会有一波杂兵出现，消灭后会掉落各种道具！");
			LoadingToast.Add("神秘人试炼胜利之后可以获得大量道具，对于故事模式过关会有很大的帮助。");
			LoadingToast.Add("记得经常去看一下任务奖励，会有金币、钻石以及其他道具奖励哦。");
			LoadingToast.Add("有了足够的金币就给宠物升级，对提高战力会有很大的帮助哦！");
			LoadingToast.Add("月卡用户连续30天，每天领取80个钻石，神秘人挑战奖励翻倍，还不赶紧加入！");


            LoadingToast.Add("每次战斗胜利，得分会转换成金币。升级的金币不够？多多闯关吧，耶^_^。");
            LoadingToast.Add("护盾在超人战机没有生命值的时候会自动激活，可以更好地保护超人战机。");
            LoadingToast.Add("神秘人试炼有3种难度，不同的难度有不同的弹幕，勇敢面对挑战吧！");
            LoadingToast.Add("宠物一共有5种级别，SABCD，B级以上的宠物各自都有特殊技能哦。");
            LoadingToast.Add("可以按手机的返回键返回上一层界面，更加快捷哦，欧拉拉O(∩_∩)O");
        }

		int count = LoadingToast.Count;

        // Unity's int Range excludes the maximum, giving an index from 0 to count-1. With the 15
        // default tips, each has a 1 in 15 chance.
        int index = UnityEngine.Random.Range(0, count);
		return LoadingToast[index];
	}


    public const string TOAST_SENDEMAIL_CANT_NULL = "反馈意见不能为空";
    public const string TOAST_SENDEMAIL_SUCESS = "反馈意见提交成功";
    public const string TOAST_SENDEMAIL_CONTENT_ERROR = "反馈意见含有非法字符，请重新输入";

    public const string TOAST_NORMAL_MODE_OPEN = "您已达成条件，精英难度开启";
    public const string TOAST_HARD_MODE_OPEN = "您已达成条件，大师难度开启";
}
