/*
 * Lists every PropbtnSheetData row in a single-column endless scroll inside a middle-layer panel.
 * PreLoadComponents adds the row component asset to the base list for preloading. DoStart builds
 * the scroll from the scroll rect's current height. Deal2RefleshPropDecrItem lets other code
 * redraw the rows that are currently showing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;

public class MPropTipsPanel : MPanel
{
    private MPropTipPanelView MV;
    /// <summary>
    /// Passed to the scroll view as its column count, which gives one row per line.
    /// </summary>
    private const int _columnMax =1;
    private UGUIEndlessScrollV<MPropTipsComp,PropbtnRowData> _propdecrEndlessScrollV;
    private List<PropbtnRowData> _propBtnDatas = new List<PropbtnRowData>();
    public MPropTipsPanel() : base("propTips_panel",MPanelType.Middle)
    {

    }

    public override List<string> PreLoadComponents(params object[] args)
    {
        List<string> list = base.PreLoadComponents(args);
        
        list.Add(V.UIModule().GetUIAssetShortPath("derc_prop_comp", EUIAsset.Component));
        return list;

    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MPropTipPanelView>();
        Deal2PropDecrScrollView();
        MV.close_button.onClick.AddListener(OnClose);
    }

    public override void Open(bool direct =false, params object[] args)
    {
        base.Open(direct, args);
    }

    public override void UpdateLanguage()
    {
        MV.title_text.text =Dalmevia.VTools.GetLanguageText(115001);
    }

    public override void Close(bool direct = false)
    {
        base.Close(direct);
    }

    public override void DoDestroy()
    {
        if (MV != null)
        {
            MV.close_button.onClick.RemoveAllListeners();
        }
        base.DoDestroy();
    }

    private void OnClose()
    {
        V.UIModule().ClosePanel<MPropTipsPanel>(true);
    }
    
    private void Deal2PropDecrScrollView()
    {
        var rect = MV.scroll_scrollrect.GetComponent<RectTransform>().rect;
        // The list is filled only while it is empty, so a second DoStart reuses the collected rows
        // instead of adding them twice. Row order follows the dictionary's key enumeration.
        if (_propBtnDatas.Count == 0)
        {
            PropbtnSheetData dataSheetData = V.SheetData<PropbtnSheetData>();
            foreach (var key in dataSheetData.key2RowDataDict.Keys)
            {
                _propBtnDatas.Add(dataSheetData.key2RowDataDict[key]);
            }
        }

        // The cell size (540, 120) and the padding of 10 at the top and bottom are passed as they
        // are. The factory parents each new row to the scroll content.
        _propdecrEndlessScrollV = new UGUIEndlessScrollV<MPropTipsComp, PropbtnRowData>(
            MV.scroll_scrollrect, rect.height, _columnMax,
            new Vector2(540f,120f),
            new RectOffset(0, 0, 10, 10),
            _propBtnDatas,

            false,
            (message) => { return new MPropTipsComp(message, MV.scroll_scrollrect.content); },

            true
        );
    }

    public void Deal2RefleshPropDecrItem()
    {
        // Does nothing until DoStart has built the scroll view.
        if (_propdecrEndlessScrollV !=null)
        {
            _propdecrEndlessScrollV.RefleshAllShowingItemsState();
        }
    }
}
