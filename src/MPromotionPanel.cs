/*
 * Purchase dialog for one promotion row, which is passed as the first Open argument. It shows the
 * localized title with the sale string and the old and new prices, and keeps the countdown text in
 * step with the promotion module while open. Buying opens a waiting panel, requests the row's
 * product and listens for purchase results. Results are matched by product key before the waiting
 * panel closes. On success this panel closes too; on failure an error tip opens.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Dalmevia;

public class MPromotionPanel : MPanel
{
    private MPromotionPanelView MV;
    private PromotionRowData _mdata;
    private int _productKey;

    public MPromotionPanel() : base("promotion_panel" , MPanelType.Middle)
    {

    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MPromotionPanelView>();
        MV.close_button.onClick.AddListener(OnClose);
        MV.buy_button.onClick.AddListener(BuyItem);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
        _mdata = args[0] as PromotionRowData;

        MV.title_text.text = string.Format(VTools.GetLanguageText(_mdata.title),_mdata.saleStr);
        MV.old_text.text = _mdata.normalPrice;
        MV.new_text.text = _mdata.payPrice;
        // Subscribed on every Open and removed in Close, so the pair must stay balanced or the
        // handler would run more than once per event.
        MM.MPromotionModule().onShowLimitProm += OnCheckLimitProm;
    }

    public override void Close(bool direct = false)
    {
        base.Close(direct);
        MM.MPromotionModule().onShowLimitProm -= OnCheckLimitProm;
    }

    private void OnClose()
    {
        MagicSDKUtil.MagicOnEvent("PromDiam400", "0");
        V.UIModule().ClosePanel<MPromotionPanel>();
    }

    private void BuyItem()
    {
        if (V.IAP().inited)
        {
            V.UIModule().OpenPanel<MWaitingPanel>(false, null);
            if (_mdata != null)
            {
                V.IAP().RequestPurchasing(_mdata.pruductID);
            }
            // Stored so that OnCheckPurchasingResult can ignore results belonging to other
            // products.
            _productKey = _mdata.pruductID;
            V.IAP().onPurchaseResult += OnCheckPurchasingResult;
        }
        else
        {
            V.UIModule().OpenPanel<MErrorTipPanel>(false, null, new ErrorTipArgs(VTools.GetLanguageText(112005), V.Pool<VAtlasPool>().GetSprite(EAtlasType.OhterUI_Atlas.ToString(), "img_regret_expression"), new Vector2(85, 85)));
            return;
        }
    }

    private void OnCheckLimitProm(bool isShow, string time)
    {
        if (isShow)
        {
            MV.time_text.text = time;
        }
        else
        {
            V.UIModule().ClosePanel<MPromotionPanel>();
        }
    }

    private void OnCheckPurchasingResult(bool result, int key, PurchaseFailureReason failureReason)
    {
        if (key == _productKey)
        {
            // The handler removes itself as soon as its own product answers, so later results for
            // other purchases no longer reach this panel.
            V.IAP().onPurchaseResult -= OnCheckPurchasingResult;
            V.UIModule().ClosePanel<MWaitingPanel>();
            if (result)
            {
                V.UIModule().ClosePanel<MPromotionPanel>();
            }
            else
            {
                V.UIModule().OpenPanel<MErrorTipPanel>(false, null, new ErrorTipArgs(VTools.GetLanguageText(112008), V.Pool<VAtlasPool>().GetSprite(EAtlasType.OhterUI_Atlas.ToString(), "img_regret_expression"), new Vector2(85, 85)));
            }
        }
    }
}
