/// <summary>
/// Task type "4", whose action opens the shop panel.
/// </summary>
public class MUnlockSkinTask : MTask
{
    public MUnlockSkinTask() : base("4")
    {
    }

    public override void GoToAction()
    {
        V.UIModule().OpenPanel<MShopPanel>();
    }
}
