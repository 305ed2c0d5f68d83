/*
 * A loading panel bound to the "other_loading_panel" prefab.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevia {
    /// <summary>
    /// 加载界面通过中介控制使用
    /// </summary>
    public class VOtherLoadingPanel : VBaseLoadingPanel {

        public VOtherLoadingPanel(): base("other_loading_panel"){

        }
    }
}
