/*
 * Drives one store row that sells a product from a ProductRowData: the constructor caches the view
 * and data, and RefleshMessageSelf rebuilds every label, colour, icon and click listener from the
 * current data. The switch on productGameType picks the row's behaviour: an ad-removal purchase, a
 * coin pack, a subscription-like upgrade, or a free rewarded video. Purchase clicks register a
 * named success callback with the SDKManager singleton before calling Pay with the product key,
 * and those callbacks update MArchiveModule and open a tip panel. Video rows also follow
 * MTimeModule's onFreeVideoState events, which the constructor subscribes and DoDestroy
 * unsubscribes.
 */
using UnityEngine;
using Dalmevia;
using TMPro;
using UnityEngine.UI;
using MagicTokenModel;
using System;
using UnityEngine.Purchasing;

public class MItemPurchaseComp : VPoolUIComponent, IEndlessScrollComp<ProductRowData>
{
    private ProductRowData _data;
    private MStorePurchaseCompView MV;

    public MItemPurchaseComp(ProductRowData data, Transform parent) : base("store_purchase_comp", parent)
    {
        MV = GetView<MStorePurchaseCompView>();
        _data = data;

        // Only video rows listen for video state changes; other product types never subscribe.
        if(_data.productGameType == 999)
        {
            MTimeModule mTimeMl = MM.MTimeModule();
            mTimeMl.onFreeVideoState += UpdateVideoState;
        }


        RefleshMessageSelf();
    }

    public override void DoDestroy()
    {
        // Removing a handler that was never added is a no-op for C# events, so this is harmless
        // for non-video rows.
        MM.MTimeModule().onFreeVideoState -= UpdateVideoState;
        // The row is made active again before base destruction, because HideCompSelf may have left
        // it inactive.
        if (!recttransform.gameObject.activeSelf)
        {
            recttransform.gameObject.SetActive(true);
        }
        base.DoDestroy();
    }

    public void HideCompSelf()
    {
        recttransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reactivates a row that was hidden, then swaps in new data and redraws it in place, so the
    /// same component can be reused for another product.
    /// </summary>
    public void RefleshCompMessage(ProductRowData message)
    {
        if (!recttransform.gameObject.activeSelf)
        {
            recttransform.gameObject.SetActive(true);
        }
        this._data = message;
        RefleshMessageSelf();
    }

    public void RefleshMessageSelf()
    {
        // Listeners are cleared first because every redraw adds one for the current product;
        // without this a reused row would fire several purchases per click.
        MV.price_button.onClick.RemoveAllListeners();
        // Resets the button to the enabled green look; owned products below switch it to disabled
        // grey.
        MV.price_button.interactable = true;
        MV.select_image.color = new Color32(72, 177, 144, 255);
        if (_data.productTag > 0)
        {
            MV.free_image.gameObject.SetActive(true);
            // The tag's language key also chooses its badge colour through GetTagColor.
            MV.free_image.color = GetTagColor(_data.productTag);
            MV.free_text.text = VTools.GetLanguageText(_data.productTag);
        }
        else
        {
            MV.free_image.gameObject.SetActive(false);
        }
        if (_data.productSale > 0)
        {
            // A productSale of 20 shows as "+20%".
            MV.sale_text.text = "+" + _data.productSale + "%";
            MV.sale_image.gameObject.SetActive(true);

        }
        else
        {
            MV.sale_image.gameObject.SetActive(false);
        }
        switch (_data.productGameType)
        {
            case 0://去广告
                // Once ads are already removed, the button is disabled and gets no listener, so
                // the purchase cannot be repeated.
                if(V.ArchiveModule<MArchiveModule>().IsRemovedAd())
                {
                    
                    MV.price_button.interactable = false;
                    MV.itemprice_text.text = VTools.GetLanguageText(102011);
                    MV.select_image.color = new Color32(120, 120, 120, 255);
                }
                else
                {
                    MV.price_button.onClick.AddListener(OnClickRemoveADItem);
                    // Prices are stored in hundredths, so productNMoney 499 displays as "$4.99".
                    MV.itemprice_text.text = "$" + _data.productNMoney / 100.0f;

                }
                MV.icon_image.sprite = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "icon_ads");

                MV.itemprice_text.gameObject.SetActive(true);
                MV.BPrice_text.text = VTools.GetLanguageText(_data.nameInShop);
                break;
            case 1:
                MV.price_button.onClick.AddListener(OnClickPurchaseItem);
                // The pack icon and its size are chosen from productCount; see
                // SetIconCurrencySprite.
                SetIconCurrencySprite(_data.productCount, MV.icon_image);
                MV.itemprice_text.gameObject.SetActive(true);
                MV.itemprice_text.text = "￥" + _data.productNMoney / 100.0f;
                MV.BPrice_text.text = _data.productCount.ToString();
                break;
            case 2:
                // An owner of the upgrade sees the same disabled grey button and no listener as in
                // the ad-removal case.
                if(V.ArchiveModule<MArchiveModule>().IsSuperAimPlayer())
                {

                    MV.price_button.interactable = false;
                    MV.itemprice_text.text = VTools.GetLanguageText(102011);
                    MV.select_image.color = new Color32(120, 120, 120, 255);
                }
                else
                {
                    MV.price_button.onClick.AddListener(OnClickSuperAimItem);
                    MV.itemprice_text.text = "￥" + _data.productNMoney / 100.0f;

                }

                MV.icon_image.sprite = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "icon_subscription");
                MV.icon_image.SetNativeSize();
                MV.itemprice_text.gameObject.SetActive(true);
                MV.BPrice_text.text = VTools.GetLanguageText(_data.nameInShop);
                break;
            case 999:
                // Video rows only get a listener here; their enabled state and price text are
                // driven afterwards by UpdateVideoState.
                MV.price_button.onClick.AddListener(OnClickVideoAD);
                break;
            default:
                break;
        }
        // Resizes the icon to its sprite's own pixel size, which replaces any sizeDelta set in the
        // switch above.
        MV.icon_image.SetNativeSize();
    }

    private void OnClickRemoveADItem()
    {
        // The success action is registered before Pay, so it is already in place when the SDK
        // reports the result.
        MagicSingleton<SDKManager>.Instance.AddAction("removeAD", new Action(PayRemoveADSuccess));
        MagicSingleton<SDKManager>.Instance.Pay(_data.key + string.Empty);
    }

    public void PayRemoveADSuccess()
    {
        MArchiveModule mArchiveModel = V.ArchiveModule<MArchiveModule>();
        // Afterwards the row stays unchanged until it is redrawn, when IsRemovedAd decides whether
        // the button is disabled.
        mArchiveModel.RemoveAD = -958694;
        V.UIModule().OpenPanel<MErrorTipPanel>(true, null, new ErrorTipArgs(VTools.GetLanguageText(102013), V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "icon_ads")));
    }
    private void OnClickSuperAimItem()
    {
        MagicSingleton<SDKManager>.Instance.AddAction("superAim", new Action(PaySuperAimSuccess));
        MagicSingleton<SDKManager>.Instance.Pay(_data.key + string.Empty);
    }

    private void PurchasingResultCallBack(bool result, int id, PurchaseFailureReason reason)
    {

        if (id == 20002)
        {
            VEntry.instance.iap.onPurchaseResult -= PurchasingResultCallBack;
        }
    }

    public void PaySuperAimSuccess()
    {
        MArchiveModule mArchiveModel = V.ArchiveModule<MArchiveModule>();
        mArchiveModel.SetToGoldAimPlayer();
        V.UIModule().OpenPanel<MSuperAimTipPanel>(false, null, new SuperAimTipPanelArgs(VTools.GetLanguageText(102019), VTools.GetLanguageText(102021)));
    }
    private void OnClickPurchaseItem()
    {
        V.AudioModule().Play(10003);
        Debug.Log("----->data.key : " + _data.key);
        MagicSingleton<SDKManager>.Instance.AddAction("payCoins", new Action(PayCoinsSuccess));
        MagicSingleton<SDKManager>.Instance.Pay(string.Empty + _data.key);
    }

    /// <summary>
    /// Adds the row's productCount to GameCoin, so _data must still describe the purchased pack
    /// when the SDK calls back.
    /// </summary>
    public void PayCoinsSuccess()
    {
        MArchiveModule mArchiveModel = V.ArchiveModule<MArchiveModule>();
        MShopPanel _panel = V.UIModule().GetPanel<MShopPanel>();
        mArchiveModel.GameCoin += _data.productCount;
        Debug.Log("----->PayCoinsSuccess,data.productCount : " + _data.productCount);
        V.UIModule().OpenPanel<MGiftTipsPanel>(true, null, new GiftTipsArgs(EGiftType.Coin, _data.productCount, VTools.GetLanguageText(110001), VTools.GetLanguageText(110002)));
    }

    private void UpdateVideoCDTime(string time)
    {
        MV.itemprice_text.text = time;
    }

    /// <summary>
    /// State 0 enables the button and hides the price text; state 1 disables it and shows the text;
    /// 2 and any other value disable it and hide the text. Each state has its own colour: green
    /// when enabled, grey otherwise.
    /// </summary>
    private void UpdateVideoState(int state)
    {
        switch (state)
        {
            case 0:
                MV.price_button.interactable = true;
                MV.itemprice_text.gameObject.SetActive(false);
                MV.select_image.color = new Color32(72, 177, 144, 255);
                break;
            case 1:
                MV.price_button.interactable = false;
                MV.itemprice_text.gameObject.SetActive(true);
                MV.select_image.color = new Color32(120, 120, 120, 255);
                break;
            case 2:
                MV.price_button.interactable = false;
                MV.itemprice_text.gameObject.SetActive(false);
                MV.select_image.color = new Color32(120, 120, 120, 255);
                break;
            default:
                MV.price_button.interactable = false;
                MV.itemprice_text.gameObject.SetActive(false);
                MV.select_image.color = new Color32(120, 120, 120, 255);
                break;
        }
    }
    private void OnClickVideoAD()
    {
        V.AudioModule().Play(10003);
        // With no daily watches left the click only plays the sound and shows nothing.
        if (V.ArchiveModule<MArchiveModule>().WatchADTimesDaily > 0)
        {
            // The video is shown only if a "free" reward ad is loaded and the "incentive_ad"
            // switch is on; otherwise an error tip opens.
            if (MagicSingleton<SDKManager>.Instance.HasRewardAd("free") && MagicSingleton<SDKManager>.Instance.SwitchState("incentive_ad"))
            {
                // Both the success and the failure actions are registered before ShowVideo, so
                // either outcome is handled.
                MagicSingleton<SDKManager>.Instance.AddAction("video", new Action(WatchAdSuccessed));
                MagicSingleton<SDKManager>.Instance.AddAction("failed", new Action(WatchAdFailed));
                MagicSingleton<SDKManager>.Instance.ShowVideo("free");
            }
            else
            {
                V.UIModule().OpenPanel<MErrorTipPanel>(false, null, new ErrorTipArgs(VTools.GetLanguageText(102009), V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_caveat")));
            }
        }
    }

    /// <summary>
    /// Re-enables the button and grants a fixed 20 coins, then opens the same coin tip used for
    /// paid packs.
    /// </summary>
    private void WatchAdSuccessed()
    {
        MV.price_button.interactable = true;
        MArchiveModule mArchiveModel = V.ArchiveModule<MArchiveModule>();
        mArchiveModel.GameCoin += 20;
        MagicSDKUtil.MagicOnEvent("shop_video");
        V.UIModule().OpenPanel<MGiftTipsPanel>(true, null, new GiftTipsArgs(EGiftType.Coin, 20, VTools.GetLanguageText(110001), VTools.GetLanguageText(110002)));
    }

    private void WatchAdFailed()
    {
        MV.price_button.interactable = true;
    }

    /// <summary>
    /// Picks the first threshold that num reaches, from the highest down: 6500 gives diamond6 at
    /// 166x115, 550 gives diamond3, and anything below 200, including zero or negatives, gives
    /// diamond1 at 73x55.
    /// </summary>
    public static void SetIconCurrencySprite(int num, Image image)
    {
        Sprite sp = null;
        Vector2 sizeDelta = Vector2.zero;
        if (num >= 15000)
        {
            sp = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_shop_diamond7");
            sizeDelta = new Vector2(176f, 139f);
        }
        else if (num >= 6500)
        {
            sp = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_shop_diamond6");
            sizeDelta = new Vector2(166f, 115f);
        }
        else if (num >= 2400)
        {
            sp = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_shop_diamond5");
            sizeDelta = new Vector2(123f, 97f);
        }
        else if (num >= 1150)
        {
            sp = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_shop_diamond4");
            sizeDelta = new Vector2(121f, 71f);
        }
        else if (num >= 550)
        {
            sp = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_shop_diamond3");
            sizeDelta = new Vector2(121f, 71f);
        }
        else if (num >= 200)
        {
            sp = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_shop_diamond2");
            sizeDelta = new Vector2(103f, 62f);
        }
        else
        {
            sp = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_shop_diamond1");
            sizeDelta = new Vector2(73f, 55f);
        }
        image.sprite = sp;
        image.rectTransform.sizeDelta = sizeDelta;
    }

    /// <summary>
    /// Returns green for any key except the two listed ones, which get their own colours.
    /// </summary>
    private Color GetTagColor(int textkey)
    {
        Color color = new Color(0.4352941f, 0.6431373f, 0.2039216f);
        switch (textkey)
        {
            case 102017:
                color = new Color(0.972549f, 0.2941176f, 0.4039216f);
                break;
            case 102018:
                color = new Color(0.4509804f, 0.4078431f, 0.6784314f);
                break;
            default:
                break;
        }
        return color;
    }
}
