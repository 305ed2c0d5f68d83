/*
 * Sets up an orthographic camera sized to the block grid from the scene row and derives how many
 * screen pixels make one world unit. Tall canvases fit the grid width to the screen; shorter ones
 * reserve 360 canvas units of height and fit the grid height to the rest. The getters express the
 * margins above and below the grid as fractions of the camera's full height.
 */
using Dalmevia;
using UnityEngine;

/// <summary>
/// 专门为了Gaming玩法而,配的摄像机
/// </summary>
public class GamingCamera : VCamera
{
    //像素点长度
    float _pixel2WolrdUnit;
    //地图横向最大方块数目
    int _horizontallMaxNum;
    //地图纵向最大方块数目
    int _verticalMaxNum;
    /// <summary>
    /// 屏幕范围
    /// </summary>
    private Rect _view_rect;

    public GamingCamera(GameScene scene, Camera cam) : base(null)
    {
        _horizontallMaxNum = scene.sceneRowData.maxContentColumn;
        _verticalMaxNum = scene.sceneRowData.maxContentRow;
        transform.gameObject.name = "gamecamera";
        camera.orthographic = true;
        camera.nearClipPlane = -30.0f;
        camera.farClipPlane = 30.0f;
        camera.backgroundColor = new Color(32 / 255.0f, 32 / 255.0f, 32 / 255.0f);
        // Renders every layer except layer 5.
        camera.cullingMask = ~(1 << 5);

        _view_rect = new Rect();
        // Grid area in world units: columns times block width plus a side gap on each side, and
        // rows times block height.
        _view_rect.width = scene.sceneRowData.blockSize.x * _horizontallMaxNum + scene.sceneRowData.sideGap * 2;
        _view_rect.height = scene.sceneRowData.blockSize.y * _verticalMaxNum;

        Vector2 uiSize = V.UIModule().GetPanel<MFirstLoadingPanel>().canvas.GetComponent<RectTransform>().sizeDelta;
        // Height over width of the loading panel's canvas; 1.7 separates the two fitting branches.
        float uiRatio = uiSize.y / uiSize.x;
        if (uiRatio <= 1.7f)
        {
            //修正上下偏差值,target小于一定程度,上限不够是底部会有偏差
            float screenHeightTarget = uiSize.y - 360;
            // e.g. a 1080 by 1800 canvas leaves 1440, ratio 0.8; a grid 10 high gives a visible
            // height of 12.5 and an orthographic size of 6.25, and pixels per unit is Screen.width
            // over the visible width.
            float ratio = screenHeightTarget / uiSize.y;
            float fitHeight = _view_rect.height / ratio;
            camera.orthographicSize = fitHeight / 2.0f;

            float num = camera.orthographicSize * 2.0f * ((float)Screen.width / Screen.height);
            Debug.Log("num = " + num);
            Debug.Log("_view_rect.width = " + _view_rect.width);

            _pixel2WolrdUnit = Screen.width / num;
        }
        else
        {
            // Width fit: visible height is grid width divided by aspect, e.g. width 7.2 on a 1080
            // by 2340 screen gives 15.6, size 7.8 and 150 pixels per unit.
            float num = _view_rect.width / ((float)Screen.width / Screen.height);
            camera.orthographicSize = num / 2.0f;

            _pixel2WolrdUnit = Screen.width / _view_rect.width;
        }
        
        Debug.Log("_pixel2WolrdUnit = " + _pixel2WolrdUnit);
        _view_rect.position = camera.transform.position;
    }

    public Rect view_Rect
    {
        get
        {
            return _view_rect;
        }
    }

    /// <summary>
    /// 像素换算成世界坐标系的比值
    /// </summary>
    public float pixel2WorldUnit
    {
        get
        {
            return _pixel2WolrdUnit;
        }
    }

    public int horizontallMaxNum
    {
        get
        {
            return _horizontallMaxNum;
        }
    }

    public int verticalMaxNum
    {
        get
        {
            return _verticalMaxNum;
        }
    }

    /// <summary>
    /// 计算UI偏差(因为是动态配列数目的UI控件，显示总是有位置偏移。)
    /// </summary>
    /// <returns></returns>
    private float CalculateUIOffset()
    {
        //砖块所需要的高度（世界坐标）、背景图的宽高(实际UI坐标：画布缩放影响的位置)
        Vector2 bricksNumSize = new Vector2(view_Rect.width * pixel2WorldUnit, view_Rect.height * pixel2WorldUnit);
        float offsetY = 0f;

        Vector2 currentScreenUISize = V.UIModule().GetPanel<MFirstLoadingPanel>().canvas.GetComponent<RectTransform>().sizeDelta;

        //用来适配不同屏幕,把砖块高度、背景图宽高,转换成屏幕的实际UI坐标值（画布缩放影响的位置）
        Vector2 bottomImgSize = new Vector2(currentScreenUISize.x, bricksNumSize.y * (currentScreenUISize.y / Screen.height));

        Vector2 operateScreenOffset = new Vector2(bottomImgSize.x, (currentScreenUISize.y - bottomImgSize.y) / 2);
        Vector2 bricksOffset = new Vector2(bottomImgSize.x, (currentScreenUISize.y - bottomImgSize.y) / 2);
        // Both offsets equal half the canvas height left beside the grid. When that lies between
        // 150 and 240, the result is the smaller of its distances to those bounds, converted back
        // to world units; e.g. 200 gives min(40, 50) = 40.
        if (bricksOffset.y < 240 && operateScreenOffset.y > 150)
        {
            float d = 240 - bricksOffset.y;
            float t = operateScreenOffset.y - 150;

            float targetD = t < d ? t : d;
            offsetY = targetD / (pixel2WorldUnit * (currentScreenUISize.y / Screen.height));
            Debug.Log("补偿偏差值为 ： " + offsetY);
        }
        else
        {
            Debug.Log("不需要补偿偏差值");
        }
        return offsetY;
    }

    /// <summary>
    /// 获取底部操作区域灰色区域(In calc game world view port)
    /// </summary>
    /// <returns></returns>
    public float GetDownOperateAreaPercent(float offsetY)
    {
        //柴机整个高度
        float cameraFullheight = camera.orthographicSize * 2;
        //加上偏差值
        offsetY = offsetY + (cameraFullheight - view_Rect.height) / 2;
        // Both getters add half the camera's spare height to offsetY; with size 6.25 and grid 10,
        // offset 0 gives 0.9 here and 0.1 from GetTopOperateAreaPercent.
        return (offsetY + view_Rect.height) / cameraFullheight;
    }

    /// <summary>
    /// 获取顶部操作区域灰色区域(In calc game world view port)
    /// </summary>
    /// <returns></returns>
    public float GetTopOperateAreaPercent(float offsetY)
    {
        //柴机整个高度
        float cameraFullheight = camera.orthographicSize * 2;
        //加上偏差值
        offsetY = offsetY + (cameraFullheight - view_Rect.height) / 2;
        return offsetY / cameraFullheight;
    }
}
