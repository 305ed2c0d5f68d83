/*
 * Lists tasks in a scroll view. Each Open builds one MTaskComp per MTask in the task module's
 * logic list, first initialising any task not yet set up. Closed destroys and clears those rows so
 * the next Open starts empty. The back button and the back press both end in OnClose.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;

/// <summary>
/// 任务面板
/// </summary>
public class MTaskPanel : MPanel
{
    private MTaskPanelView MV;
    private RectTransform _content;
    private List<MTaskComp> _taskCompList = new List<MTaskComp>();

    public MTaskPanel() : base("task_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MTaskPanelView>();
        _content = MV.scroll_scrollrect.content;
        MV.back_button.onClick.AddListener(OnClose);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
        
        var taskModule = MM.MTaskModule();
        for(int i=0;i<taskModule.allLogicList.Count;i++)
        {
            if(taskModule.allLogicList[i] is MTask task)
            {
                // A task is initialised before its row is built, since the row reads its data
                // right away.
                if (!task.IsInited)
                {
                    task.DoInitTask();
                }
                _taskCompList.Add(new MTaskComp(task,_content));
            }
        }
    }

    public override void Closed()
    {
        base.Closed();
        for (int i = 0; i < _taskCompList.Count; i++)
        {
            _taskCompList[i].DoDestroy();
        }
        // Clearing after destroying keeps the list empty for the next Open, so rows are not
        // duplicated.
        _taskCompList.Clear();
    }

    public override void UpdateLanguage()
    {
        MV.title_text.text = VTools.GetLanguageText(117001);
    }

    public override void DoDestroy()
    {
        // MV stays null if DoStart never ran, so the listener removal is guarded.
        if (MV != null)
        {
            MV.back_button.onClick.RemoveListener(OnClose);
        }
        for (int i = 0; i < _taskCompList.Count; i++)
        {
            _taskCompList[i].DoDestroy();
        }
        _taskCompList.Clear();
        base.DoDestroy();
    }

    public override void OnPressBack()
    {
        base.OnPressBack();
        OnClose();
    }

    private void OnClose()
    {
        V.AudioModule().Play(10003);
        V.UIModule().ClosePanel<MTaskPanel>();
    }
}
