/// <summary>
/// 飘动币
/// </summary>
public class MCostCoinsComponent : Dalmevia.VPoolUIComponent
{
    private MCostCoinCompView MV;
    private Dalmevia.VTimer _timer;
    /// <summary>
    /// Passes the target's parent to the base and copies the target's world position, so the coin
    /// appears over the target.
    /// </summary>
    public MCostCoinsComponent(int cost,UnityEngine.RectTransform parentRectTf, bool isRemove = true) : base("costcoins_component", parentRectTf.parent)
    {
        MV = GetView<MCostCoinCompView>();
        recttransform.position = parentRectTf.position;
        // Text and icon alpha are forced to 1 before the animation starts, so each coin starts
        // opaque whatever alpha the view held before.
        var color = MV.coin_text.color;
        color.a = 1;
        MV.coin_text.color = color;
        color = MV.icon_image.color;
        color.a = 1;
        MV.icon_image.color = color;
        MV.coin_text.GetComponent<UnityEngine.Animation>().Play();
        if (isRemove)
        {
            MV.coin_text.text = "-" + cost;
        }
        else
        {
            MV.coin_text.text = "+" + cost;
        }

        // The coin lives two seconds: DoUpdate destroys it once this expires, and DoDestroy clears
        // the timer so that happens once.
        _timer = new Dalmevia.VTimer(2.0f);
    }
    
 
    public override void DoUpdate()
    {
        base.DoUpdate();
        if (_timer != null)
        {
            if (_timer.IsExpired(false) == true)
            {
                DoDestroy();
            }
        }
    }

    public override void DoDestroy()
    {
        _timer = null;
        base.DoDestroy();
    }
}
