/*
 * Base for revive button strategies. It holds both buttons and lets subclasses set their
 * visibility for each revive count.
 */
using UnityEngine.UI;
/// <summary>
/// 具体的关卡复活的按钮显示的策略
/// </summary>
public abstract class UIReviveStrategy {
    protected Button mVideoBtn;
    protected Button mCoinBtn;

    public abstract void AdaptBtnShowStyle(int reviveTime);

    public UIReviveStrategy(Button videobtn, Button coinbtn) {
        mVideoBtn = videobtn;
        mCoinBtn = coinbtn;
    }
}
