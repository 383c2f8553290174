/*
 * Fills one endless-mode shop entry from an EndlessShoplist. CreateItem resets the given object's
 * position and rotation, then writes the name, quantity, description, price, icon and owned count.
 * It also names the object's KXButton after the item. updateOwnNum rereads the owned count later,
 * for example after a purchase.
 */
using UnityEngine;
using System.Collections.Generic;

public class KXEndlessItem : KXUI {
    public UILabel Name;
    public UILabel Qty;
    public UILabel Price;
    public UISprite Icon;
    public UISprite diaIcon;
    public UILabel Info;
    public UILabel OwnNum;

    static Dictionary<string, int> hx;
    public void CreateItem(GameObject go, EndlessShoplist itemInfo) {
        if (go != null) {
            go.transform.position = Vector3.zero;
            go.transform.rotation = Quaternion.identity;
        }
        SetItemInfo(itemInfo);
        string itemName = itemInfo.name;
        go.gameObject.GetComponent<KXButton>().buttonName = itemName;
    }

    private void SetItemInfo(EndlessShoplist iteminfo) {
        SetName(iteminfo.name);
        SetQty(iteminfo.quantity.ToString(), iteminfo.name);
        SetInfo(iteminfo.description);
        SetPrice(iteminfo.unit, iteminfo.price);
        SetIcon(iteminfo.itemID);
        SetOwnNum(iteminfo.name);
    }


    void SetName(string name) {
        Name.text = name;
    }

    /// <summary>
    /// The label shows "*" followed by the quantity. For names longer than 2 characters, the label
    /// moves right by 30 for each extra character, so a 4-character name shifts it by 60. The
    /// offset is added to the current position on each call.
    /// </summary>
    void SetQty(string qty, string name) {
        string wLabel = "*";
        wLabel += qty;
        Qty.text = wLabel;
        int length = name.Length;
        if (length > 2) {
            Vector3 newVec = Qty.transform.localPosition;
            Qty.transform.localPosition = new Vector3(newVec.x + (length - 2) * 30, newVec.y, newVec.z);
        }
    }

    void SetInfo(string des) {
        Info.text = des;
    }


    /// <summary>
    /// Unit 10003 shows the coin icon and unit 10007 shows the diamond icon. Any other unit leaves
    /// both the price text and the icon as they were.
    /// </summary>
    void SetPrice(int unit, int price) {
        if (unit == 10003) {
            Price.text = string.Empty;
            Price.text += price.ToString();
            Game.Singleton.SetSpriteName(diaIcon, "icon_Coin");
        }
        if (unit == 10007) {
            Price.text = string.Empty;
            Price.text += price.ToString();
            Game.Singleton.SetSpriteName(diaIcon, "icon_Diamond");
        }
    }
    void SetIcon(int ID) {
        Game.Singleton.SetSpriteName(Icon, ResourceNameUtil.BuildResourceName(ID, ResourceDetail.ICON));
    }

    /// <summary>
    /// The owned count is chosen by item name. The first case hides the label's parent instead of
    /// writing a number, and a name matching no case leaves the label unchanged.
    /// </summary>
    void SetOwnNum(string name) {
        switch (name) {
            case "全程增益":
                OwnNum.parent.gameObject.SetActive(false);
                break;
            case "开场冲锋":
                OwnNum.text = GameData.Singleton.EiContainer.GameStartSprint.Num.ToString();
                break;
            case "死亡冲刺":
                OwnNum.text = GameData.Singleton.EiContainer.DieSprint.Num.ToString();
                break;
            case "战机接力":
                OwnNum.text = GameData.Singleton.EiContainer.AircraftRelay.Num.ToString();
                break;
            case "开场无敌":
                OwnNum.text = GameData.Singleton.EiContainer.GameStartGod.Num.ToString();
                break;
        }
    }

    public void updateOwnNum(string name) {
        SetOwnNum(name);
    }
}
