using Dalmevia;

public abstract partial class MTask
{
    /// <summary>
    /// Loads this task's subtasks, the task sheet rows whose tasktype is this task's type in sheet
    /// order, and restores the saved progress.
    /// </summary>
    public void DoInitTask()
    {
        _taskList.Clear();
        foreach (TaskRowData rowData in V.SheetData<TaskSheetData>().rows)
        {
            if (rowData.tasktype == _taskType)
            {
                _taskList.Add(rowData);
            }
        }
        ReFreshTaskInfo();
        _isInited = true;
    }
}
