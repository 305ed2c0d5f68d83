/// <summary>
/// Task type that is saved in the archive under the key "3".
/// </summary>
public class MUsePropTask : MTask
{
    public MUsePropTask() : base("3")
    {
    }
}
