/*
 * Small clickable limited-time sale widget. The constructor sets the title, hooks the button,
 * subscribes to the promotion module's show event and reads the tracked promotion key from the
 * archive. Each show event updates the countdown text, a hide event destroys the widget, and a
 * click opens the promotion panel for the sheet row stored under that key.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Dalmevia;

public class MLimitSaleComp:VPoolUIComponent
{
    private MLimitSaleCompView MV;
        
    /// <summary>
    /// Stays -1 when no archive module is found, which OnClick treats as no active promotion.
    /// </summary>
    private readonly int key = -1;
    public MLimitSaleComp(RectTransform parent) : base("limitsale_comp" ,parent)
    {
        MV = GetView<MLimitSaleCompView>();
        MV.title_text.text = VTools.GetLanguageText(118003);
        MV.click_button.onClick.AddListener(OnClick);
        MM.MPromotionModule().onShowLimitProm += OnShowPromo;

        var arch = V.ArchiveModule<MArchiveModule>();
        if (arch != null)
            key = arch.preLimitPromoTrack;
    }

    public override void DoDestroy()
    {
        var m = V.Module<MPromotionModule>();
        // Unsubscribing matters because OnShowPromo can call DoDestroy itself; a handler left
        // attached would keep updating a destroyed widget.
        if (m != null)
            m.onShowLimitProm -= OnShowPromo;
        if (MV != null)
        {
            MV.click_button.onClick.RemoveListener(OnClick);
        }
        base.DoDestroy();
    }
    
    
    private void OnShowPromo(bool isShow ,string time)
    {
        if (isShow)
        {
            if (MV != null)
                MV.time_text.text = time;
        }
        else
        {
            DoDestroy();
        }
    }

    
    /// <summary>
    /// 点击促销
    /// </summary>
    private void OnClick()
    {
        // Any key of 0 or below, including the default -1, only logs and opens nothing.
        if (key > 0)
        {
            var d = V.SheetData<PromotionSheetData>(string.Empty).GetRowData(key);
            if (d != null)
                V.UIModule().OpenPanel<MPromotionPanel>(false, null, d);
            else
                Debug.Log("没有数据表");
        }
        else
        {
            Debug.Log("没有限时促销活动");
        }
    }
}
