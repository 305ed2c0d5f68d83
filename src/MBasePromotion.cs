using System.Collections.Generic;


/// <summary>
/// Contract for promotion types queried and shown by MPromotionModule.
/// </summary>
public abstract class MBasePromotion
{
    /// <summary>
    /// 促销模块初始化
    /// </summary>
    public abstract void Init();

    /// <summary>
    /// Key值待展示的列表-->MPromotionModule
    /// </summary>
    public abstract int GetWaitingList2Other();

    /// <summary>
    /// 打开促销弹窗，Key值是根据显示类型的判断 -->MPromotionModule
    /// </summary>
    /// <param name="data">Key值的促销配置</param>
    public abstract void ShowPromotion(Dalmevia.PromotionRowData data);


    /// <summary>
    /// 保存促销剩余展示的Key的列表
    /// </summary>
    /// <param name="list"></param>
    public abstract void SaveWatingList(List<int> list);


    /// <summary>
    /// 获取促销剩余展示的Key的列表
    /// </summary>
    /// <returns></returns>
    protected abstract List<int> GetWatingList();
}
