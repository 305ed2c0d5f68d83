/*
 * Task type "2" stores the unlocked stage count when it is first taken, in saved slot 2. It shows
 * that level in its text and keeps it when moving to the next sub-task.
 */
using Dalmevia;

public class MPassLevelTask : MTask
{
    public MPassLevelTask() : base("2")
    {
    }

    public override string describe
    {
        get
        {
            // Formats with the recorded level instead of the required amount used by the base
            // class.
            return string.Format(VTools.GetLanguageText(_preTaskData.describe), _taskInfo.level);
        }
    }

    protected override void ReFreshTaskInfo()
    {
        int[] preValue = GetTaskInfo();
        int currentProgress = preValue[0];
        int currentTaskType = preValue[1];

        int allTaskCount = _taskList.Count;
        if (currentTaskType < allTaskCount)
        {
            _preTaskData = _taskList[currentTaskType];
        }
        else if (currentTaskType >= allTaskCount)
        {
            _preTaskData = _taskList[allTaskCount - 1];
        }

        //记录接取任务时的关卡
        int targetLevel = preValue[2];
        // A value of 0 or less means no level is recorded yet, so the current unlocked count is
        // saved. Later refreshes then reuse it.
        if (targetLevel <= 0)
        {
            targetLevel = V.Module<MArchiveModule>().UnlockedStageCount;
            preValue[2] = targetLevel;
            SetTaskInfo(preValue);
        }
        _taskInfo = new MTaskInfo(_preTaskData.key, targetLevel, _preTaskData.requirement, currentProgress);
    }

    public override void GoToAction()
    {
        // The task panel closes and the home panel opens, unless it is already opening or open.
        V.UIModule().ClosePanel<MTaskPanel>();
        if (!V.Panel<MHomePanel>().isOpening && !V.Panel<MHomePanel>().isOpened)
        {
            V.UIModule().OpenPanel<MHomePanel>();
        }
    }

    /// <summary>
    /// Moves to the next row like the base version, but keeps the recorded level as well as the
    /// progress.
    /// </summary>
    public override bool AutoChangeTaskInfo()
    {
        if (_taskList.Count == 1)
        {
            return false;
        }
        int index = _taskList.IndexOf(_preTaskData);
        if (index < 0 || index == _taskList.Count - 1)
        {
            return false;
        }
        _preTaskData = _taskList[index + 1];
        //保留原有关卡与进度
        _taskInfo = new MTaskInfo(_preTaskData.key, _taskInfo.level, _preTaskData.requirement, _taskInfo.preValue);

        return true;
    }
}
