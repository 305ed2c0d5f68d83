/*
 * A panel with no behaviour beyond `VBasePanel`.
 */
namespace Dalmevia {
    /// <summary>
    /// 这个东西不应该用来继承,子界面交由它从属的属前界面管理,VSubPanel推荐使用,它是化经系统专门特化了一部分面板
    /// </summary>
    public class VSubPanel : VBasePanel {
        public VSubPanel() : base() {
            
        }
    }
}
