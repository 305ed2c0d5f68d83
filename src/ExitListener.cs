/*
 * Lets the Java-side exit listener call into Unity: onExit exits through the MagicSdk singleton,
 * onNo only logs.
 */
using UnityEngine;
/// <summary>
/// 退出回调接口
/// </summary>
public class ExitListener : AndroidJavaProxy
{

    public ExitListener() : base("com.magic.lib.ExitListener")
    {
    }


    public void onExit()
    {
        MagicSingleton<MagicSdk>.Instance.Exit();
    }
    public void onNo()
    {
        Debug.Log("ExitListener no");
    }
}
