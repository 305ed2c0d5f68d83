/*
 * Revive button strategy that ignores the revive count: an enabled video button is always shown
 * and the coin button is hidden.
 */
using UnityEngine.UI;
/// <summary>
/// 上面按钮直接变成视频 很简单
/// </summary>
public class OnlyVideoReviveStrategy : UIReviveStrategy {
    public OnlyVideoReviveStrategy(Button videobtn, Button coinbtn) : base(videobtn, coinbtn) { }

    public override void AdaptBtnShowStyle(int reviveTime) {
        mVideoBtn.gameObject.SetActive(true);
        mVideoBtn.interactable = true;

        mCoinBtn.gameObject.SetActive(false);
    }
}
