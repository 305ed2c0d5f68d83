/*
 * Extends the base first-loading panel with a marker that follows the progress bar, a percentage
 * label and a one-time finish animation. Open resets all positions, the label and the end flag.
 * DoUpdate moves the marker and updates the text every frame. Once the loading rate passes 0.999
 * it slides the image down and then brings in the ok element.
 */
using Dalmevia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;

public class MFirstLoadingPanel : VFirstLoadingPanel {
    private MFirstLoadingView MV;

    //loading是否结束
    private bool _isLoadingEnd;

    public Action onLoadingFinished;

    public MFirstLoadingPanel() : base() {

    }
    public override void DoStart() {
        base.DoStart();
        MV = GetView<MFirstLoadingView>();
    }

    public override void Open(bool direct = false, params object[] args) {
        base.Open(direct, args);
        _isLoadingEnd = false;
        MV.imgRect.anchoredPosition = new Vector2(-220.0f, 270);
        MV.image.rectTransform.anchoredPosition = new Vector2(0, 0);
        MV.okRect.anchoredPosition = new Vector2(0, -70);
        MV.numText.text = "0";
    }

    public override void Close(bool direct = false) {
        base.Close(direct);
        // Clears the finish callback so the next opening doesn't inherit subscribers from this
        // one.
        onLoadingFinished = null;
    }

    public override void DoUpdate() {
        base.DoUpdate();
        //更新小球的位置
        float cur = _myView.progress_bar.value;
        // Maps progress to x: 0.5 gives -25 and 1.0 gives 225. Any value below 0.11 would fall
        // under -220, so it is clamped to that edge.
        float x = (cur - 0.5f - 0.05f) * 500;
        if (x < -220) {
            MV.imgRect.anchoredPosition = new Vector2(-220.0f, 270);
        }
        else {
            MV.imgRect.anchoredPosition = new Vector2(x, 270);
        }


        //更新文本
        MV.numText.text = Mathf.CeilToInt(_myView.progress_bar.value * 100) + string.Empty;


        //判断特效显示
        if (_currentRate > 0.999f && !_isLoadingEnd) {
            // Setting the flag first keeps the finish tween from being restarted on each later
            // frame.
            _isLoadingEnd = true;
            MV.image.rectTransform.DOAnchorPos(new Vector2(0, -30), 0.3f).onComplete += () => {
                MV.okRect.DOAnchorPos(new Vector2(0, 0), 0.3f);
            };
        }
    }
}
