/*
 * Shows one PropbtnRowData as a scroll list row: a localized description plus an icon from the
 * game atlas. It implements IEndlessScrollComp, so a scroll view can hide it or rebind it to
 * another row instead of building a new one. RefleshCompMessage swaps the data and redraws the
 * row. DoDestroy makes a hidden row active again before the base teardown.
 */
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;

public class MPropTipsComp : VPoolUIComponent, IEndlessScrollComp<PropbtnRowData>
{
    private PropbtnRowData _data;
    private MPropTipCompView MV;
    public MPropTipsComp(PropbtnRowData data,Transform parent) : base("derc_prop_comp",parent)
    {
        MV = GetView<MPropTipCompView>();
        _data = data;
        MV.decr_text.text = Dalmevia.VTools.GetLanguageText(_data.picdecr);
        var sprite =V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), _data.picname);
        MV.icon_image.sprite = sprite;
    }

    public override void DoDestroy()
    {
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

    public void RefleshCompMessage(PropbtnRowData message)
    {
        // A row hidden earlier is shown again before it is filled with the new data.
        if (!recttransform.gameObject.activeSelf)
        {
            recttransform.gameObject.SetActive(true);
        }
        _data = message;
        RefleshMessageSelf();
    }

    /// <summary>
    /// Redraws from _data only, so a caller that rebinds the row must set _data first, as
    /// RefleshCompMessage does.
    /// </summary>
    public void RefleshMessageSelf()
    {
        MV.decr_text.text = Dalmevia.VTools.GetLanguageText(_data.picdecr);
        var sprite =V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), _data.picname);
        MV.icon_image.sprite = sprite;
    }
}
