/*
 * At startup, chooses how the CanvasScaler matches: height if height-to-width is under 1.7,
 * otherwise width.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseCanvasSetting : MonoBehaviour
{
    // 提供统一的canvasscale设置，按屏幕宽高比进行设置
    public CanvasScaler canvasScaler;
    private void Awake()
    {
        if ((float)Screen.height / Screen.width < 1.7f)
        {
            canvasScaler.matchWidthOrHeight = 1;
        }
        else
        {
            canvasScaler.matchWidthOrHeight = 0;
        }
    }
}
