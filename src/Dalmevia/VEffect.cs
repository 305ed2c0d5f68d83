/*
 * Shows one effect row. The constructor reads the row by key and loads its resource through a
 * pool, VEffectPool by default. When the object arrives, InitGameObject hides it and calls Play if
 * play is still wanted. Play starts a delay timer, and DoUpdate shows the object when the timer
 * expires and counts playing time until the row's lastTime. Stop clears the timer and either
 * destroys or hides the effect.
 */
using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// 特效单元
    /// </summary>
    public class VEffect : VAsyncGameObject
    {

        /// <summary>
        /// 数据配置表
        /// </summary>
        private EffectRowData _rowData;
        /// <summary>
        /// 延迟计时器
        /// </summary>
        private VTimer _delayTimer;
        /// <summary>
        /// 播放时间
        /// </summary>
        private float _playingTime;
        //是否一直播放
        private bool _needPlay = true;
        //播放结束后自动销毁
        private bool _autoDestroy = true;

        public VEffect(int key_, bool autoDestroy_ = true, VMultInstancePool pool_ = null, GameObject specifyParentGameObject_ = null) : base(pool_ == null ? V.Pool<VEffectPool>() : pool_, specifyParentGameObject_)
        {
            _autoDestroy = autoDestroy_;
            _rowData = V.Pool<VSheetDataPool>().GetSheet<EffectSheetData>().GetRowData(key_);
            if (_rowData != null)
            {
                LoadGameObject(_rowData.resPath);
            }
        }

        public EffectRowData rowData
        {
            get
            {
                return _rowData;
            }
        }

        protected override void InitGameObject()
        {
            base.InitGameObject();

            if (asyncGameObject != null)
            {
                asyncGameObject.transform.localPosition = Vector3.forward * 0.0000001f;
                asyncGameObject.SetActive(false);

                // _needPlay starts true and is cleared by Stop, so a Play or Stop made before
                // loading decides here whether the effect starts.
                if (_needPlay)
                {
                    Play();
                }
            }
        }

        public override void DoUpdate()
        {
            base.DoUpdate();

            if (_rowData != null && !isDestroyed)
            {
                //存在的时间达到配置的播放时间
                if (_rowData.lastTime != -1 && _playingTime >= _rowData.lastTime)
                {
                    Stop();
                }

                //成功计时的延迟播放
                if (_delayTimer != null && _delayTimer.IsExpired(false))
                {
                    if (!asyncGameObject.activeSelf)
                    {
                        asyncGameObject.SetActive(true);
                    }

                    // Scaled delta time is used, so the effect's lifetime follows Time.timeScale.
                    _playingTime += Time.deltaTime;
                }
            }
        }

        public override void DoDestroy()
        {
            _delayTimer = null;
            _rowData = null;
            base.DoDestroy();
        }

        public void Play()
        {
            if (!isDestroyed)
            {
                _needPlay = true;
                if (_rowData != null && asyncGameObject != null && _delayTimer == null)
                {
                    // The timer is created only once the object exists and only if none is
                    // running, so a repeated Play does not restart the delay.
                    _delayTimer = new VTimer(_rowData.delayTime);
                }
            }
            else
            {
                Debug.LogWarning("特效已经销毁,无法再操作……");
            }
        }

        public void Stop()
        {
            if (!isDestroyed)
            {
                _needPlay = false;

                if (_rowData != null)
                {
                    //有的时候播放收到了停止,则要中断计时
                    if (_delayTimer != null)
                    {
                        _delayTimer = null;
                    }
                    //如果要自毁
                    if (_autoDestroy)
                    {
                        // DoDestroy clears the row and the timer; the reset of playing time below
                        // still runs.
                        DoDestroy();
                    }
                    else
                    {
                        if (asyncGameObject != null)
                        {
                            // The effect is kept for reuse: hidden, with its timer cleared and
                            // playing time zeroed, so the next Play waits the full delay again.
                            asyncGameObject.SetActive(false);
                        }
                    }

                    _playingTime = 0f;
                }
            }
            else
            {
                Debug.LogWarning("特效已经销毁,无法再操作……");
            }
        }

    }
}
