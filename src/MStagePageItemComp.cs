/*
 * Shows one stage split on a stage page: its level range, its star percentage and an enter button
 * coloured by how the split's key compares with the current key. Tapping the button opens the
 * challenge panel with that split's levels and closes the stage panel. A null split hides the
 * item. The constructor refreshes at once and, for the current split, calls into MStagePanel, so
 * that panel's view must already be set up.
 */
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;

public class MStagePageItemComp : VPoolUIComponent, ISliderScrollComp<StagesplitRowData>
{
    // --- Fields ---
    StagesplitRowData _LevelData;
    
    // --- Views ---
    MStageItemCompView MV;

    Image _img_open;

    // --- Methods ---

    public MStagePageItemComp(int key, StagesplitRowData data, RectTransform parent) : base("stage_comp", parent)
    {
        MV = GetView<MStageItemCompView>();
        _img_open = MV.enter_button.GetComponent<Image>();
        MV.enter_button.onClick.AddListener(OpenChallengePanel);
        RefleshCompMessage(key, data);
    }

    public override void DoDestroy()
    {
        MV.enter_button.onClick.RemoveAllListeners();
        // Undoes the locked state, which sets interactable to false.
        MV.enter_button.interactable = true;
        base.DoDestroy();
    }


    void OpenChallengePanel()
    {
        StagesplitRowData challengePanelMessage = _LevelData;
        V.UIModule().OpenPanel<MChallengePanel>(false, null, new ChallengePanelMessage(challengePanelMessage));
        V.UIModule().ClosePanel<MStagePanel>(true);
    }

    public void RefleshMessageSelf()
    {
        MV.level_text.text = "LEVEL:";
        MV.begin_text.text = _LevelData.beginIndex +"";
        MV.end_text.text = _LevelData.endIndex + "";
        MV.bar_text.text = "-";
    }

    public void RefleshCompMessage(int key,StagesplitRowData message)
    {
        _LevelData = message;
        //If stage is active.
        if (_LevelData != null)
        {
            //In this stage
            if (_LevelData.key == key)
            {
                // Only the split whose key equals the current key moves the player marker onto
                // this item.
                V.UIModule().GetPanel<MStagePanel>().SetPlayerPosition(recttransform);

                _img_open.color = new Color(0.007843138f,0.7294118f,0.5137255f);
                // There are three stars per level: begin 8 and end 14 give 21, and 10 earned stars
                // give 1000 / 21 = 47 by integer division, shown as 47%.
                int starCountAll = (_LevelData.endIndex - _LevelData.beginIndex + 1) * 3;
                int starCountNow = 0;
                for (int i = _LevelData.beginIndex; i <= _LevelData.endIndex; i++)
                {
                    starCountNow += V.ArchiveModule<MArchiveModule>().GetStageStarsByIndexFormJson(i);
                }

                MV.stars_text.text = Mathf.FloorToInt((starCountNow*100)/starCountAll) + "%";

                MV.enter_button.interactable = true;
            }
            //Passed stage
            else if (_LevelData.key < key)
            {
                // Passed splits also show a percentage, but they get their own colour.
                _img_open.color = new Color(0.1882353f,0.7137255f,0.7647059f);
                MV.enter_button.interactable = true;

                int starCountAll = (_LevelData.endIndex - _LevelData.beginIndex + 1) * 3;
                int starCountNow = 0;
                for (int i = _LevelData.beginIndex; i <= _LevelData.endIndex; i++)
                {
                    starCountNow += V.ArchiveModule<MArchiveModule>().GetStageStarsByIndexFormJson(i);
                }
                MV.stars_text.text = Mathf.FloorToInt((starCountNow * 100) / starCountAll)+"%";

                MV.enter_button.interactable = true;
            }
            //This stage is locked.
            else
            {
                // Any key above the current one ends up here.
                _img_open.color = new Color(0.4f,0.4f,0.4f);
                MV.enter_button.interactable = false;
                MV.stars_text.text = 0 + "%";
            }
            gameobject.SetActive(true);
            RefleshMessageSelf();
        }
        else
        {
            gameobject.SetActive(false);//children is null so this comp should be hide. 
        } 
    }

    public void DoRecycleItems()
    {
        DoDestroy();
    }
}
