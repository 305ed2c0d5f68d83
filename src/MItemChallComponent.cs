/*
 * Drives one level cell in the challenge list: it shows the level number, a lock or unlock image
 * and up to three earned stars, and it starts that level when tapped. Unlock state comes from
 * comparing the row's sortIndex with the archive's UnlockedStageCount, both on refresh and on
 * click. RefleshCompMessage swaps in a new row for the endless scroll, and DoDestroy returns the
 * cell to a visible, starless state.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MItemChallComponent : VPoolUIComponent, IEndlessScrollComp<LevelInfoRowData>
{
    // --- Fields ---
    LevelInfoRowData _levelRowdata;

    // --- Views ---
    MChallCompView MV;
    /// <summary>
    /// _star_1 marks an earned star and _star_2 an unearned one, as the switch in
    /// RefleshMessageSelf assigns them.
    /// </summary>
    Sprite _star_1;
    Sprite _star_2;
    Image[] _img_stars = new Image[3];


    // --- Methods ---

    public MItemChallComponent(LevelInfoRowData rowData, RectTransform parentRectTf)
        : base("item_chall_comp", parentRectTf)
    {
        MV = GetView<MChallCompView>();
        _levelRowdata = rowData;
        _star_1 = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "score_star_1");
        _star_2 = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "score_star_2");
        // A fixed slot order lets the star count fill the images from left to right.
        _img_stars[0] = MV.star1_image; _img_stars[1] = MV.star2_image; _img_stars[2] = MV.star3_image;
        MV.num_text.text = _levelRowdata.sortIndex.ToString();
        MV.play_button.onClick.AddListener(OnClick);
        RefleshMessageSelf();
    }

    public override void DoDestroy()
    {
        _levelRowdata = null;
        MV.play_button.onClick.RemoveAllListeners();
        // Undoes any HideItem and clears all three stars before base.DoDestroy runs.
        if (!recttransform.gameObject.activeSelf)
        {
            recttransform.gameObject.SetActive(true);
        }
        for (int i = 0; i < _img_stars.Length; i++)
        {
            _img_stars[i].sprite = _star_2;
        }
        base.DoDestroy();
    }

    void OnClick()
    {
        // Copied before the close so that the callback does not depend on _levelRowdata, which a
        // refresh or a destroy can replace.
        int key = _levelRowdata.key;
        MArchiveModule archiveModule = V.ArchiveModule<MArchiveModule>();

        int unlockStage = archiveModule.UnlockedStageCount;
        // With 12 unlocked, levels 1 to 12 can be played, and 13 onward only log an error.
        if (_levelRowdata.sortIndex <= unlockStage)
        {
            // The counter rises on every permitted start, before the ad check, and is then passed
            // with the player style to the auto-show call.
            archiveModule.MADStartLevel++;
            if (!archiveModule.IsRemovedAd() && !archiveModule.IsInSubscriptionState())
            {
                var style = MObvevanADModule.GetPlayerStyle(unlockStage);
                if (MADStartLevelModule.AutoShowStartLevelAD(style, archiveModule.MADStartLevel))
                {
                }
            }

            // Starting the stage game and opening MGamePanel happen inside the callback handed to
            // ClosePanel, not directly here.
            V.UIModule().ClosePanel<MChallengePanel>(false, (panel) =>
            {
                (V.SceneMudule().currentScene as GamingScene).StartGame(BlockMgrType.stageBlockMgr, key);
                V.UIModule().OpenPanel<MGamePanel>();
            });
        }
        else
        {
            Debug.LogError("unlock");
        }
    }

    public void HideItem()
    {
        if (recttransform.gameObject.activeSelf)
        {
            recttransform.gameObject.SetActive(false);
        }
    }

    public void ShowItem()
    {
        if (!recttransform.gameObject.activeSelf)
        {
            recttransform.gameObject.SetActive(true);
        }
    }

    public void HideCompSelf()
    {
        HideItem();
    }

    public void RefleshCompMessage(LevelInfoRowData message)
    {
        _levelRowdata = message;
        MV.num_text.text = _levelRowdata.sortIndex.ToString();
        RefleshMessageSelf();
    }

    public void RefleshMessageSelf()
    {
        int unlockStage = V.ArchiveModule<MArchiveModule>().UnlockedStageCount;
        if (_levelRowdata.sortIndex <= unlockStage)
        {
            MV.lock_image.gameObject.SetActive(false);
            MV.unlock_image.gameObject.SetActive(true);

            // The star count picks the sprites: 2 gives earned, earned, unearned, and any value
            // outside 1 to 3 shows none earned.
            switch (V.ArchiveModule<MArchiveModule>().GetStageStarsByIndexFormJson(_levelRowdata.sortIndex))
            {
                case 1:
                    _img_stars[0].sprite = _star_1;
                    _img_stars[1].sprite = _star_2;
                    _img_stars[2].sprite = _star_2;
                    break;
                case 2:
                    _img_stars[0].sprite = _star_1;
                    _img_stars[1].sprite = _star_1;
                    _img_stars[2].sprite = _star_2;
                    break;
                case 3:
                    _img_stars[0].sprite = _star_1;
                    _img_stars[1].sprite = _star_1;
                    _img_stars[2].sprite = _star_1;
                    break;
                default:
                    _img_stars[0].sprite = _star_2;
                    _img_stars[1].sprite = _star_2;
                    _img_stars[2].sprite = _star_2;
                    break;
            }
        }
        else
        {
            // Locked cells skip the star lookup entirely.
            MV.lock_image.gameObject.SetActive(true);
            MV.unlock_image.gameObject.SetActive(false);
        }
        // Every refresh ends visible, which undoes an earlier HideItem.
        ShowItem();
    }
}
