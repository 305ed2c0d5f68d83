/*
 * Base panel that stores a fixed MPanelType and ties GameObject activation to the panel lifecycle.
 * Open activates the object and refreshes localized text before the base open logic. Closed runs
 * the base logic first and then deactivates the object if it still exists.
 */
using UnityEngine;
using Dalmevia;

public class MPanel : VPanel
{
    public readonly MPanelType panelType;

    /// <summary>
    /// A call with only a prefab name binds here rather than to the overload with an optional
    /// depth, since C# prefers the overload without default arguments. Depth is int.MinValue and
    /// the type is Full.
    /// </summary>
    public MPanel(string prefabName) : base(prefabName, int.MinValue)
    {
       panelType = MPanelType.Full;
    }

    public MPanel(string prefabName, MPanelType mPanelType) : base(prefabName, int.MinValue)
    {
        panelType = mPanelType;
    }

    public MPanel(string prefabName, int fixDepth = int.MinValue) : base(prefabName, fixDepth)
    {
        panelType = MPanelType.Full;
    }

    public MPanel(string prefabName, MPanelType mPanelType, int fixDepth = int.MinValue) : base(prefabName, fixDepth)
    {
        panelType = mPanelType;
    }

    public override void Open(bool direct = false, params object[] args)
    {
        // The object is activated and the text refreshed before base.Open, so anything the base
        // class shows already has its language text.
        gameobject.SetActive(true);
        UpdateLanguage();
        base.Open(direct, args);
    }

    public override void Closed()
    {

        base.Closed();
        // The object can already be destroyed by the time Closed runs, hence the null check.
        if (gameobject != null)
        {
            gameobject.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing here; subclasses fill in their localized text, and Open calls this each time.
    /// </summary>
    public virtual void UpdateLanguage()
    {

    }

    public virtual void OnPressBack()
    {
        Debug.Log("响应返回事件按钮的panel是 " + prefabName);
    }

    /// <summary>
    /// 自关闭（该panel为当前面板）
    /// </summary>
    /// <param name="isDirect"></param>
    public virtual void CloseSelfPanel(bool isDirect)
    {
        // Closes this instance through the UI module, passing isDirect on.
        V.UIModule().ClosePanel(this, isDirect);
    }
}
