/*
 * Runs the stage selection screen: it splits the data module's stage split list into pages of
 * seven and shows them through three page comps driven by a slider controller. It also places a
 * page indicator, a player marker and a coming-soon marker. DoStart builds the pages and comps
 * once, and Open then finds the current split from the unlocked stage count and scrolls to its
 * page. Page comps call SetPlayerPosition and SetComingSoonPosition while refreshing, so the view
 * must be fetched before InitStagePageComp runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Dalmevia;
using DG.Tweening;
using DG.Tweening.Plugins.Options;

public class StagePageItemMessage
{
    // --- Message---
    // ---     Start key
    int _beginLevel;
    // ---     End key 
    int _endLevel;
    // ---     Stage list
    List<LevelInfoRowData> _levelsList;

    public StagePageItemMessage(int beginLevel, int endLevel, List<LevelInfoRowData> levelsList)
    {
        _beginLevel = beginLevel;
        _endLevel = endLevel;
        _levelsList = levelsList;
    }

    public int BeginLevel { get { return _beginLevel; } }

    public int EndLevel { get { return _endLevel; } }

    public List<LevelInfoRowData> LevelsList { get { return _levelsList; } }
}

public class MStagePanel : MPanel
{
    // Views
    MStagePanelView MV;


    List<MStagePageComp> _pageComps;

    /// <summary>
    /// Maps each page index to that page's seven splits, and is filled only on the first
    /// InitStagePageComp.
    /// </summary>
    Dictionary<int, MStagePageMessage> _pageIndex2Stages; 

    /// <summary>
    /// Holds page indices in creation order from 0 upward; its count is the number of pages.
    /// </summary>
    List<int> _key2PageDict;

    const int _countForItems = 7;

    /// <summary>
    /// The page holding the current split; only that page shows the player marker.
    /// </summary>
    int _precentIndexInPage;

    StagesplitRowData _presentStageSplit;
    public StagesplitRowData presentStageSplit { get { return _presentStageSplit; } }

    int _presentIndexOfStageList;

    UISliderViewController<MStagePageComp, MStagePageMessage> _uISliderViewController;


    public MStagePanel()
        : base("stage_panel")
    {
    }

    public override List<string> PreLoadComponents(params object[] args)
    {
        var list = base.PreLoadComponents(args);
        // Preloads the asset used by each MStagePageItemComp.
        list.Add(V.UIModule().GetUIAssetShortPath("stage_comp", EUIAsset.Component));
        return list;
    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MStagePanelView>();
        MV.shop_button.onClick.AddListener(OnOpenShop);
        MV.back_button.onClick.AddListener(OnClose);


        InitStagePageComp();
        V.ArchiveModule<MArchiveModule>().onUpdateCoinText += OnUpdateCoins;
        
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);

        // The returned position in the split list is divided by seven to find its page: position 9
        // is on page 1, and the slider is then sent to aim 2.
        _presentIndexOfStageList = MM.MDataAssetModule().GetStageSplitRowDataByIndex(V.ArchiveModule<MArchiveModule>().UnlockedStageCount, out _presentStageSplit);
        _precentIndexInPage = _presentIndexOfStageList / _countForItems;
        Debug.Log("_precentIndexInPage = " + _precentIndexInPage);
        _uISliderViewController.messageKey = _presentStageSplit.key;

        //初始化关卡坐标
        _uISliderViewController.GoToAimPosition((uint)(_presentIndexOfStageList / _countForItems + 1));

        // Shows the unlocked count over the total number of level rows, for example 12/140.
        MV.totals_text.text = V.ArchiveModule<MArchiveModule>().UnlockedStageCount + "/" + MM.MDataAssetModule().levelInfoDataList.Count;
        MV.shop_text.text = V.ArchiveModule<MArchiveModule>().GameCoin.ToString();
    }

    public override void Opened()
    {
        base.Opened();
        MagicSDKUtil.MagicHideNative();
    }

    public override void UpdateLanguage()
    {
        MV.title_text.text = VTools.GetLanguageText(109001);
        MV.coming_text.text = VTools.GetLanguageText(109003);
    }

    public override void DoLateUpdate()
    {
        base.DoLateUpdate();
        if (_uISliderViewController != null)
        {
            _uISliderViewController.DoLateUpdate();
        }
    }

    public override void DoDestroy()
    {
        if (_uISliderViewController != null)
        {
            _uISliderViewController.DoDestroySliderController();
            _uISliderViewController = null;
        }
        if (MV != null)
        {
            MV.back_button.onClick.RemoveAllListeners();
            MV.shop_button.onClick.RemoveAllListeners();
            MV.left_button.onClick.RemoveAllListeners();
            MV.right_button.onClick.RemoveAllListeners();
        }
        base.DoDestroy();
    }

    void OnUpdateCoins(int coins)
    {
        // Skips the update when the text is null, which Unity also reports for destroyed objects.
        if (MV.shop_text != null)
        {
            MV.shop_text.text = coins.ToString();
        }
    }

    public override void OnPressBack()
    {
        base.OnPressBack();
        OnClose();
    }

    void OnClose()
    {
        // The home panel opens from the close callback, not before the close is requested.
        V.UIModule().ClosePanel<MStagePanel>(
         false,
         wPanel =>
         {
             V.UIModule().OpenPanel<MHomePanel>(true);
         }
     );
    }

    void OnOpenShop()
    {
        V.UIModule().OpenPanel<MShopPanel>(true);
    }

    public Dictionary<int,MStagePageMessage> PageIndex2Stages
    {
        get { return _pageIndex2Stages; }
    }

    void InitStagePageComp()
    {
        MV.left_button.onClick.AddListener(Slider2Left);
        MV.right_button.onClick.AddListener(Slider2Right);

        MDataAssetModule dataModule = MM.MDataAssetModule();

        //If not init then init.
        if (_pageIndex2Stages == null)
        {
            _pageIndex2Stages = new Dictionary<int, MStagePageMessage>();
            _key2PageDict = new List<int>();

            int datasCounter = 0;
            int stageCount = dataModule.StageSplitList.Count;
            // Builds pages until the last split index reached is at least stageCount - 1: with 15
            // splits, pages 0 and 1 are full and page 2 holds split 14 plus six null slots; with
            // 14 splits, only pages 0 and 1 are built.
            for (int j = 0; datasCounter <(stageCount - 1); j++)
            {
                StagesplitRowData[] stagesplitRowDatas = new StagesplitRowData[_countForItems];
                //Init StageSplit
                
                for (int i = 0; i < _countForItems; i++)
                {
                    
                    datasCounter = j * _countForItems + i;
                    // Stopping here leaves the rest of the array null, and the item comps hide
                    // those slots.
                    if (datasCounter >= stageCount)
                        break;
                    
                    stagesplitRowDatas[i] = dataModule.StageSplitList[datasCounter];
                }
                
                //Using this comp to inti all datas
                if (!_pageIndex2Stages.ContainsKey(j))
                {
                    _key2PageDict.Add(j);
                    _pageIndex2Stages.Add(j, new MStagePageMessage(stagesplitRowDatas));
                }
                else
                {
                    _pageIndex2Stages[j] = new MStagePageMessage(stagesplitRowDatas);
                    Debug.LogError("这里的初始化有问题啊，兄弟！");
                }
            }
        }
        // Runs on every call, even when the pages already exist, so the comps below get the
        // current key.
        dataModule.GetStageSplitRowDataByIndex(V.ArchiveModule<MArchiveModule>().UnlockedStageCount, out _presentStageSplit);

        //Init Seek Position
        MV.slider_recttransform.sizeDelta = canvas.GetComponent<RectTransform>().sizeDelta;

        //Init Component
        _pageComps = new List<MStagePageComp>();
        // Needs at least two pages: the three comps start on the last page, page 0 and page 1, in
        // that order, each sized against the canvas-sized slider rect.
        _pageComps.Add(new MStagePageComp(_presentStageSplit.key, _pageIndex2Stages[_key2PageDict[_key2PageDict.Count - 1]], MV.slider_recttransform, MV.rect1_recttransform.gameObject));
        _pageComps.Add(new MStagePageComp(_presentStageSplit.key, _pageIndex2Stages[_key2PageDict[0]], MV.slider_recttransform,MV.rect2_recttransform.gameObject));
        _pageComps.Add(new MStagePageComp(_presentStageSplit.key, _pageIndex2Stages[_key2PageDict[1]], MV.slider_recttransform, MV.rect3_recttransform.gameObject));

        //Init tips position
        MV.point_recttransform.anchoredPosition = new Vector2(50 * (1 - (_key2PageDict.Count + 1)/2f), 80);
        
        // Init Slider View Controller
        _uISliderViewController = new UISliderViewController<MStagePageComp, MStagePageMessage>(MV.slider_recttransform.gameObject, _key2PageDict, _pageIndex2Stages, MV.slider_recttransform.sizeDelta, _pageComps, MV.slider_recttransform, -40f);
        // The controller shares the page list, the page map and the three comps; page changes
        // report back to OnChangePage.
        _uISliderViewController.messageKey = _presentStageSplit.key;
        _uISliderViewController.onPageChange += OnChangePage;
    }

    void OnChangePage(int pageIndex)
    {
        Debug.Log(" pageIndex = " + pageIndex);

        // Matches the first placement at page 0: with three pages, (3 + 1) / 2 = 2, so pages 0, 1
        // and 2 sit at -50, 0 and 50.
        MV.point_recttransform.anchoredPosition = new Vector2(50 * (pageIndex  + 1 - (_key2PageDict.Count + 1) / 2f), 80);

        // The player marker shows only on the current page, and the coming-soon marker only on
        // page index 7.
        MV.player_recttransform.gameObject.SetActive(_precentIndexInPage == pageIndex);
        MV.coming_recttransform.gameObject.SetActive(pageIndex == 7);
    }

    void Slider2Left()
    {
        if (_uISliderViewController != null)
        {
            _uISliderViewController.GoToLeftAimPosition();
        }
    }

    void Slider2Right()
    {
        if (_uISliderViewController != null)
        {
            _uISliderViewController.GoToRightAimPosition();
        }
    }

    public void SetPlayerPosition(RectTransform animRect)
    {
        // Moves the marker under the item's parent, takes the item's world y with world x at 0,
        // then sets local x to 30 while keeping that y.
        MV.player_recttransform.SetParent(animRect.parent);
        float posY = animRect.position.y;
        MV.player_recttransform.position = new Vector3(0, posY, 0);
        MV.player_recttransform.anchoredPosition3D = new Vector3(30, MV.player_recttransform.anchoredPosition.y, 0);
    }

    public void SetComingSoonPosition(RectTransform parentRect,Vector2 position)
    {
        MV.coming_recttransform.SetParent(parentRect);
        // Placed 80 units left of the given slot position inside the page rect.
        MV.coming_recttransform.anchoredPosition3D = position + new Vector2(-80, 0);
    }
}
