/*
 * Adapts a Java callback interface to an IAdCallback: onFailed goes to OnFaild, while both
 * onSuccess and onMessage go to OnSuccess with their code and message unchanged.
 */
using com.alrirel.adlib;
using UnityEngine;

public class ICallBack : AndroidJavaProxy
{
    IAdCallback adCallback;
    public ICallBack(IAdCallback callback) : base("com.alrirel.adlib.ICallBack")
    {
        adCallback = callback;
    }




    public void onFailed(int errCode, string msg)
    {
        adCallback.OnFaild(errCode, msg);
    }

    public void onSuccess(int resultCode, string msg)
    {
        adCallback.OnSuccess(resultCode, msg);
    }


    public void onMessage(int code, string msg)
    {
        adCallback.OnSuccess(code, msg);
    }
}
