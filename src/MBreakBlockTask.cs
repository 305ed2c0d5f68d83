/// <summary>
/// Task type that is saved in the archive under the key "5".
/// </summary>
public class MBreakBlockTask : MTask
{
    public MBreakBlockTask() : base("5")
    {
    }
}
