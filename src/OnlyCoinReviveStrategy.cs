/*
 * Revive button strategy that ignores the revive count: the video button is always hidden and an
 * enabled coin button is shown.
 */
using UnityEngine.UI;
/// <summary>
/// 上面按钮直接变成花费钱币
/// </summary>
public class OnlyCoinReviveStrategy : UIReviveStrategy {

    public OnlyCoinReviveStrategy(Button videobtn, Button coinbtn) : base(videobtn, coinbtn) { }

    public override void AdaptBtnShowStyle(int reviveTime) {
        mVideoBtn.gameObject.SetActive(false);

        mCoinBtn.gameObject.SetActive(true);
        mCoinBtn.interactable = true;
    }
}
