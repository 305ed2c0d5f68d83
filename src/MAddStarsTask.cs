/// <summary>
/// Task type that is saved in the archive under the key "1".
/// </summary>
public class MAddStarsTask : MTask
{
    public MAddStarsTask() : base("1")
    {
    }
}
