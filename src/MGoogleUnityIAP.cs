/*
 * Handles Google Play purchases. When a purchase is consumed, it looks up the product row by its
 * configuration key and grants the reward chosen by the row's productGameType: coins, ad removal,
 * gold aim, a subscription, or one of two festival packs. Each grant updates the archive, opens a
 * tip or reward panel, and may log an analytics event. The result is true once a reward is
 * granted, and false when the event or row is missing or the type has no case.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using Dalmevia;

public class MGoogleUnityIAP : VUnityIAP
{
    /// <summary>
    /// Fixes the store to Google Play for the base class.
    /// </summary>
    public MGoogleUnityIAP() : base(AppStore.GooglePlay) { }

    /// <summary>
    /// The base class receives the result of GiveReward unchanged.
    /// </summary>
    protected override bool DoConsumeProduct(int productKey, PurchaseEventArgs e)
    {
        Debug.Log(" --- 配置表的ID ：" + productKey);
        return GiveReward(productKey, e);
    }

    bool GiveReward(int key, PurchaseEventArgs e)
    {
        // An empty string is passed as the sheet name.
        ProductSheetData sheetData = V.SheetData<ProductSheetData>(string.Empty);
        ProductRowData rowData = sheetData.GetRowData(key);



        MArchiveModule ar = V.ArchiveModule<MArchiveModule>();
        MShopPanel shopPanel = (V.UIModule().GetPanel<MShopPanel>());
        int preCoin = ar.GameCoin;
        int preStage = ar.UnlockedStageCount;
        // Both the purchase event and the product row must exist; otherwise no reward is granted
        // and the method returns false.
        if (e != null && rowData != null)
        {
            string key1 = "unknow";
            switch (rowData.productGameType)
            {
                // Adds the row's productCount as coins, shows the gift tip, and logs the count as
                // a Purchasing event.
                case IAPREWARD.TYPE_COIN:
                    //游戏币
                    ar.GameCoin += rowData.productCount;
                    V.UIModule().OpenPanel<MGiftTipsPanel>(true, null, new GiftTipsArgs(EGiftType.Coin, rowData.productCount, VTools.GetLanguageText(110001), VTools.GetLanguageText(110002)));
                    MagicSDKUtil.MagicOnEvent("Purchasing", rowData.productCount.ToString() );
                    Debug.Log("发放 金币 奖励 ：" + rowData.productCount);
                    key1 = "Diamond Pack";
                    break;
                case IAPREWARD.TYPE_REMOVEAD:
                    // Ad removal is stored as a fixed value in the archive field instead of a
                    // flag.
                    ar.RemoveAD = -958694;
                    V.UIModule().OpenPanel<MErrorTipPanel>(true, null,
                         new ErrorTipArgs(VTools.GetLanguageText(102013), V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "icon_ads")));
                    MagicSDKUtil.MagicOnEvent("Purchasing", VTools.GetLanguageText(rowData.nameInShop));
                    Debug.Log("发放 移除广告 奖励");
                    key1 = "Remove AD";
                    break;
                case IAPREWARD.TYPE_SUPERAIM:
                    ar.SetToGoldAimPlayer();
                    V.UIModule().OpenPanel<MSuperAimTipPanel>(false, null, new SuperAimTipPanelArgs(VTools.GetLanguageText(102019), VTools.GetLanguageText(102021)));
                    Debug.Log("发放 黄金瞄准 奖励 ：" + rowData.productCount);
                    key1 = "Super aim";
                    break;
                // The VIP pop and full panels are closed before the subscription tip opens. The
                // tip's open callback adds 300 coins only while MSubscriptionDailyGift is 0, then
                // sets it to 1 so the bonus is not paid twice.
                case IAPREWARD.TYPE_DINGYUE:
                    ar.BeginSubscriptionState();
                    V.UIModule().ClosePanel<MVipPopPanel>();
                    V.UIModule().ClosePanel<MVipFullPanel>();
                    V.UIModule().OpenPanel<MVipTipPanel>(false, (vpanel) =>
                    {
                        if (ar.MSubscriptionDailyGift == 0)
                        {
                            ar.GameCoin += 300;
                            ar.MSubscriptionDailyGift = 1;
                            V.UIModule().OpenPanel<MGiftTipsPanel>(false, null, new GiftTipsArgs(EGiftType.Coin, 300, VTools.GetLanguageText(120017), VTools.GetLanguageText(120018)));
                        }
                    });
                    Debug.Log("发放 订阅 奖励 ：" + rowData.productCount);
                    key1 = "DINGYUE";
                    break;
                // Grants 1600 coins and tries to unlock balls 11001 to 11003. The shop list is
                // refreshed only when the shop panel exists and is open or opening.
                case IAPREWARD.TYPE_HALLOWEEN:
                    ar.GameCoin += 1600;
                    ar.Try2UnlockBall(11001);
                    ar.Try2UnlockBall(11002);
                    ar.Try2UnlockBall(11003);
                    if (shopPanel != null)
                    {
                        if (shopPanel.isOpened || shopPanel.isOpening)
                        {
                            shopPanel.UpdateBallSkinsList();
                        }
                    }
                    var sprite = V.Pool<VAtlasPool>().GetSprite(EAtlasType.BgBox_Atlas.ToString(), "img_sale_little");
                    V.UIModule().OpenPanel<MSpecialFestivalRewardPanel>(false, null, sprite);
                    key1 = "Halloween2018 Pack";
                    break;
                // Same as the Halloween pack with balls 12001 to 12003, and it also records the
                // purchase in MChristmas2018Module.
                case IAPREWARD.TYPE_2018CHRISTMAS:
                    ar.GameCoin += 1600;
                    ar.Try2UnlockBall(12001);
                    ar.Try2UnlockBall(12002);
                    ar.Try2UnlockBall(12003);
                    MChristmas2018Module.SetBoughtItem();
                    if (shopPanel != null)
                    {
                        if (shopPanel.isOpened || shopPanel.isOpening)
                        {
                            shopPanel.UpdateBallSkinsList();
                        }
                    }
                    var sprite1 = V.Pool<VAtlasPool>().GetSprite(EAtlasType.BgBox_Atlas.ToString(), "2018christ");
                    V.UIModule().OpenPanel<MSpecialFestivalRewardPanel>(false, null, sprite1);
                    key1 = "Christmas2018 Pack";
                    break;
                // Any other type returns false, including TYPE_2019NEWYEAR, which has no case
                // here.
                default:
                    return false;
            }

            var item = e.purchasedProduct;
            string receipt = e.purchasedProduct.receipt;
            // The receipt JSON is parsed in two steps: Receipt's Payload string is itself JSON for
            // PayloadAndroid.
            var receiptInfo = JsonUtility.FromJson<Receipt>(receipt);
            var payload = JsonUtility.FromJson<PayloadAndroid>(receiptInfo.Payload);

            Dictionary<string, object> dictionary;
            Dictionary<string, object> dictionaryInfo = new Dictionary<string, object>
            {
                {key1, rowData.googleplay }
            };

            dictionary = dictionaryInfo;

            return true;
        }
        return false;
    }
}

/// <summary>
/// The reward type codes matched against productGameType in the product rows.
/// </summary>
public class IAPREWARD
{
    public const int TYPE_REMOVEAD = 0;
    public const int TYPE_COIN = 1;
    public const int TYPE_SUPERAIM = 2;
    public const int TYPE_DINGYUE = 3;
    public const int TYPE_HALLOWEEN = 21;
    public const int TYPE_2018CHRISTMAS = 22;
    public const int TYPE_2019NEWYEAR = 23;
}

/// <summary>
/// The receipt's outer shape; the parameterless constructor starts every field as an empty string.
/// </summary>
public class Receipt
{
    public string Store;
    public string TransactionID;
    public string Payload;

    public Receipt()
    {
        Store = TransactionID = Payload = string.Empty;
    }

    public Receipt(string store, string transactionID, string payload)
    {
        Store = store;
        TransactionID = transactionID;
        Payload = payload;
    }
}

/// <summary>
/// Holds the json and signature fields read from the Payload string in the receipt.
/// </summary>
[System.Serializable]
public class PayloadAndroid
{
    public string json;
    public string signature;

    public PayloadAndroid()
    {
        json = signature = string.Empty;
    }

    public PayloadAndroid(string _json, string _signature)
    {
        json = _json;
        signature = _signature;
    }

}
