/*
 * Picks the revive button by revive count. On the first revive only the video button is shown and
 * clickable; on every later revive only the coin button is.
 */
using UnityEngine.UI;
/// <summary>
/// 第一次弹出的时候看视频 后面的变成花费钱币
/// </summary>
public class FirstVideoReviveStrategy : UIReviveStrategy {

    public FirstVideoReviveStrategy(Button videobtn, Button coinbtn) : base(videobtn, coinbtn) { }

    public override void AdaptBtnShowStyle(int reviveTime) {
        if (reviveTime == 1) {
            mVideoBtn.gameObject.SetActive(true);
            mVideoBtn.interactable = true;

            mCoinBtn.gameObject.SetActive(false);
        }
        else {
            mVideoBtn.gameObject.SetActive(false);

            mCoinBtn.gameObject.SetActive(true);
            mCoinBtn.interactable = true;
        }
    }
}
