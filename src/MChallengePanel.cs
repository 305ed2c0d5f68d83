/*
 * Shows a grid of challenge stages with counters for unlocked stages and earned stars. Open takes
 * a ChallengePanelMessage as its first argument and builds a four-column endless scroll view from
 * its level list. It then fills the level and star texts from the archive module before calling
 * the base Open. Close and DoDestroy both release the scroll control. The back button and the back
 * key both go to MStagePanel through OnClose.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Dalmevia;

public class MChallengePanel : MPanel
{
    private MChallPanelView MV;

    //固定列数为4列
    private const int _columnMax = 4;
    private UGUIEndlessScrollV<MItemChallComponent, LevelInfoRowData> _stageEndlessScrollV;

    public MChallengePanel() : base("challenge_panel") { }

    public override List<string> PreLoadComponents(params object[] args)
    {
        List<string> componentPaths = base.PreLoadComponents(args);
        // Adds the stage item component's asset to the paths to preload, because the scroll view
        // builds one MItemChallComponent per cell.
        componentPaths.Add(V.UIModule().GetUIAssetShortPath("item_chall_comp", EUIAsset.Component));

        return componentPaths;
    }

    public override void DoStart()
    {
        base.DoStart();

        MV = GetView<MChallPanelView>();

        MV.back_button.onClick.AddListener(OnClose);
    }

    //语言包数据修改之后该界面能实时显示
    public override void UpdateLanguage()
    {
        MV.title_text.text = VTools.GetLanguageText(109002);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        ChallengePanelMessage message = args[0] as ChallengePanelMessage;

        Deal2StageScrollView(message.LevelInfoDataList);

        //关卡数更新
        int unlockedstageNum = V.ArchiveModule<MArchiveModule>().UnlockedStageCount;
        // The list is read as sorted by sortIndex: the first entry gives the lowest index and the
        // last gives the highest, which also serves as the stage total. The unlocked count is
        // capped at that total, so 25 unlocked with a last index of 20 shows 20/20.
        int firstStageKey = message.LevelInfoDataList[0].sortIndex;
        int stageCount = message.LevelInfoDataList[message.LevelInfoDataList.Count - 1].sortIndex;
        unlockedstageNum = (stageCount > unlockedstageNum) ? unlockedstageNum : stageCount;

        MV.level_text.text = unlockedstageNum + "/" + stageCount;

        //关卡星星数目更新
        int starMax = (stageCount - firstStageKey + 1) * 3;
        int starNum = 0;

        // Each stage is worth up to three stars, so indices 1 to 20 give a maximum of 60. The loop
        // adds the stored stars for every index in that range.
        for (int i = firstStageKey; i <= stageCount; i++)
        {
            starNum += V.ArchiveModule<MArchiveModule>().GetStageStarsByIndexFormJson(i);
        }

        string maxText = starMax.ToString();
        string numText = starNum.ToString();
        // Pads the earned count with leading zeros to the width of the maximum, so 7 of 60 reads
        // "07 / 60".
        int cha = maxText.Length - numText.Length;
        for (int i = 0; i < cha; i++)
        {
            numText = "0" + numText;
        }

        MV.stars_text.text = numText + " / " + maxText;

        // Base Open runs only after the scroll view and all the texts are filled.
        base.Open(direct, args);
    }

    public override void Close(bool direct = false)
    {
        base.Close(direct);
        if (_stageEndlessScrollV != null)
        {
            // Open builds a new scroll view each time, so Close releases the control of the
            // current one.
            _stageEndlessScrollV.RemoveEndlessControll();
        }
    }

    public override void DoDestroy()
    {
        if (_stageEndlessScrollV != null)
        {
            _stageEndlessScrollV.RemoveEndlessControll();
        }

        if (MV != null)
        {
            MV.back_button.onClick.RemoveListener(OnClose);
        }

        base.DoDestroy();
    }

    public override void OnPressBack()
    {
        base.OnPressBack();
        OnClose();
    }

    //界面消失
    private void OnClose()
    {
        // The stage panel is opened first, and this panel is closed only from the OpenPanel
        // callback.
        V.UIModule().OpenPanel<MStagePanel>(false, (wPanel) => {
            V.UIModule().ClosePanel<MChallengePanel>();
        });
    }

    //构建Stage滚轮
    private void Deal2StageScrollView(List<LevelInfoRowData> levelInfoDataList)
    {
        Rect rect = MV.scroll_scrollrect.GetComponent<RectTransform>().rect;
        // Uses the scroll rect's current height as the viewport, with 130 by 130 cells and 20
        // units of padding on every side. The factory parents each new item under the scroll
        // content.
        _stageEndlessScrollV = new UGUIEndlessScrollV<MItemChallComponent, LevelInfoRowData>(
       MV.scroll_scrollrect,
       rect.height,
       _columnMax,
       new Vector2(130, 130),
       new RectOffset(20, 20, 20, 20),
       levelInfoDataList,
       true,
       (LevelInfoRowData message) =>
       {
           return new MItemChallComponent(message, MV.scroll_scrollrect.content);
       },
       true);
    }

    public void Deal2RefleshStageItem()
    {
        if (_stageEndlessScrollV != null)
        {
            _stageEndlessScrollV.RefleshAllShowingItemsState();
        }
    }
}
