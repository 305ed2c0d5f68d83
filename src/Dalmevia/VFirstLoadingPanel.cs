/*
 * A loading panel for the "first_loading_panel" prefab, whose canvas is switched on as soon as it
 * is built.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevia {
    /// <summary>
    /// 只会加载一次
    /// </summary>
    public class VFirstLoadingPanel : VBaseLoadingPanel {

        public VFirstLoadingPanel() : base("first_loading_panel") {
            // `VPanel` leaves new canvases disabled; this panel turns its canvas on at
            // construction.
            this.canvas.enabled = true;
        }
        
        public override void OnPrefabLoadBack(string shortPath, UnityEngine.Object asset, params object[] args) {
            base.OnPrefabLoadBack(shortPath, asset, args);
            // The whole panel hierarchy goes to layer 5, the only layer the panel camera draws.
            VTools.SetLayer(canvasGroup.gameObject, 5, true);
        }
    }
}
