public partial class MLimitPromotion
{
    /// <summary>
    /// The first key still waiting to be shown, or -1 when none waits.
    /// </summary>
    private int CheckListAndReturnNextKey()
    {
        return _waiting2ShowKeyList.Count > 0 ? _waiting2ShowKeyList[0] : -1;
    }
}
