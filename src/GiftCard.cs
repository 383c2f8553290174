/*
 * Parses a gift-card CSV row: the card number, a comment, then any number of material id and
 * quantity pairs, each stored as a RewardModel.
 */
using CsvHelper;
using System.Collections.Generic;

public class GiftCard : IResolver
{
    /// <summary>
    /// 礼品卡流水号
    /// </summary>
    private int giftCardNo;

    /// <summary>
    /// 礼品卡备注
    /// </summary>
    private string comment;

    /// <summary>
    /// 奖励物品
    /// </summary>
    private List<RewardModel> rewardList = new List<RewardModel>();

    public int GiftCardNo
    {
        get { return giftCardNo; }
        set { giftCardNo = value; }
    }

    public string Comment
    {
        get { return comment; }
        set { comment = value; }
    }

    public List<RewardModel> RewardList
    {
        get { return rewardList; }
    }

    public IResolver onLoadCsvToObject(string[] values)
    {

        GiftCard result = new GiftCard();
        int index = 0;

        result.GiftCardNo = int.Parse(values[index++]);
        result.Comment = values[index++];

        int rewardIndex = index;
        int splitLength = 2;
        // Pairs are counted from column 2, and an odd trailing cell is ignored; for example, 7
        // cells give (7-2)/2 = 2 pairs, read from columns 2-3 and 4-5.
        int rewards = (values.Length - rewardIndex) / splitLength;
        for (int i = 0; i < rewards; i++)
        {
            int rIndex = (rewardIndex + i * splitLength);
            string materialID = values[rIndex];
            string qty = values[rIndex + 1];
            // The first pair with a blank id or quantity, as judged by StringUtil.IsNull, stops
            // reading, so pairs after a gap are never added.
            if (StringUtil.IsNull(materialID) || StringUtil.IsNull(qty))
            {
                break;
            }

            int itemId = int.Parse(materialID);
            int materialQty = int.Parse(qty);

            result.RewardList.Add(new RewardModel(itemId, materialQty));
        }

        return result;
    }
}
