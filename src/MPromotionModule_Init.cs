using Dalmevia;

public partial class MPromotionModule
{
    /// <summary>
    /// The promotion is built one callback tick later, once every module has run Initialize.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        _initing = true;
        V.CallBackModule().AddCallBack(0f, OnInitModule);
    }

    /// <summary>
    /// Builds the limited promotion once.
    /// </summary>
    public void InitModule()
    {
        if (!_inited)
        {
            InitSelf();
            _inited = true;
            _initing = false;
        }
    }
}
