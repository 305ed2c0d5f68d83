/*
 * Shows loading progress for a panel drawn at fixed depth 1000. Each update reads `progress` from
 * the game machine's trunk state. The displayed rate then moves toward that value in steps of at
 * most 0.01. `Open` resets both the rate and the display, so a new load starts from zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevia {
    /// <summary>
    /// 加载界面一个运行时对象只允许打开一次
    /// </summary>
    public class VBaseLoadingPanel : VPanel {
        protected VBaseLoadingPanelView _myView;

        /// <summary>
        /// Latest progress read from the trunk state, expected in the range 0 to 1.
        /// </summary>
        protected float _targetRate = 0f;
        /// <summary>
        /// Displayed progress, which moves toward `_targetRate` one step per update.
        /// </summary>
        protected float _currentRate = 0f;

        private VGameState _currentGameState;

        public VBaseLoadingPanel(string prefabName) : base(prefabName, 1000) {}
        /// <summary>
        /// 0-1 加载显示进度
        /// </summary>
        public float showRate {
            get {
                return _currentRate;
            }
        }
        
        public override void DoStart() {
            base.DoStart();
            _myView = this.GetView<VBaseLoadingPanelView>();
            // The progress bar starts hidden, and this class never shows it again.
            _myView.progress_bar.gameObject.SetActive(false);
        }

        public override void Open(bool direct = false, params object[] args) {
            base.Open(direct, args);
            //每次打开重置进度显示
            _targetRate = 0f;
            _currentRate = 0f;
            if(_myView != null && _myView.progress_bar != null) {
                _myView.progress_bar.value = 0f;
            }
            if(_myView != null && _myView.progress_text != null) {
                _myView.progress_text.text = "00%";
            }
        }

        public override void DoUpdate() {
            base.DoUpdate();
            // If the trunk state is not a `VGameState`, the previous target is kept.
            _currentGameState = V.GameMachine().trunkState as VGameState;
            if(_currentGameState != null) {
                _targetRate = _currentGameState.progress;
            }
            //进度计算
            if(_currentRate < 1f) {
                // This never passes the target. For example, current 0.30 with target 0.50 gives
                // 0.31, while current 0.495 with target 0.50 gives 0.50.
                _currentRate = Mathf.Min(_currentRate + 0.01f, _targetRate);
                // Snapping values above 0.999 to exactly 1 ends the `< 1f` branch, so updates stop
                // until the next `Open`.
                if(_currentRate > 0.999f) {
                    _currentRate = 1f;
                }
                if(_myView != null && _myView.progress_bar != null) {
                    // Rounded to hundredths; for example, 0.314 becomes 0.31, and the text then
                    // reads "31%".
                    _myView.progress_bar.value = Mathf.RoundToInt(_currentRate * 100) / 100f;
                }
                if(_myView != null && _myView.progress_text != null) {
                    _myView.progress_text.text = ( _myView.progress_bar.value * 100f) + "%";
                }
            }
        }
    }
}
