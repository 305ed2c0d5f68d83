/*
 * Shows the level-start panel: a scroll view previews the stage as merged block outlines,
 * half-cell triangles and small prop squares, and the footer offers either one play button or a
 * play-or-watch-ad pair. DoStart fetches the view, reads the scroll viewport height and wires the
 * buttons. Open takes an MGameStartPanelArgs, picks the button layout and sizes the scroll content
 * from the grid's row count. Opened then turns the stage grid into vertex lists and hands them to
 * the image-effect components. Each way of starting the game ends by closing this panel through
 * the UI module; the ad path first grants five extra balls to the current GamingScene.
 */
using System.Collections.Generic;
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏开始界面
/// </summary>
public class MGameStartPanel : MPanel
{
    /// <summary>
    /// View holding the buttons, labels, scroll rect and effect images. It is assigned in DoStart
    /// and read by every other method here, so those methods depend on DoStart having run first.
    /// </summary>
    private MGameStartPanelView MV;
    /// <summary>
    /// 方块的大小
    /// </summary>
    private const int bsize = 60;
    /// <summary>
    /// 道具的大小
    /// </summary>
    private const int psize = 32;
    /// <summary>
    /// 横向大小的一半
    /// </summary>
    private const float sizeH = 4.5f;

    /// <summary>
    /// 开始界面的参数
    /// </summary>
    public class MGameStartPanelArgs
    {
        /// <summary>
        /// 星星进度
        /// </summary>
        public readonly int level;
        /// <summary>
        /// Stage grid indexed [row, column]. Row 0 is drawn at the top of the preview and the last
        /// row at the bottom. With sizeH at 4.5, the preview is centred on x = 0 only for nine
        /// columns.
        /// </summary>
        public readonly int[,] typeArrays;

        /// <summary>
        /// Stores the array reference as given, so later edits to the caller's array show up in the
        /// preview built by Opened.
        /// </summary>
        public MGameStartPanelArgs(int level, int[,] stageBlockTypeArrays)
        {
            this.level = level;
            this.typeArrays = stageBlockTypeArrays;
        }
    }

    /// <summary>
    /// Set by Open from args[0] and read by CaculateVertForImageEffect from Opened, so Open must
    /// run before Opened.
    /// </summary>
    private MGameStartPanelArgs panelargs;

    //滚动条的高度
    private float _svHeight = 520f;
    public MGameStartPanel()
        : base("gamestart_panel", MPanelType.Middle, 500)
    {

    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MGameStartPanelView>();
        //获得滚动条的高度
        _svHeight = MV.sv_scrollrect.GetComponent<RectTransform>().rect.height;
        //播放按钮的点击事件
        MV.play_button.onClick.AddListener(ClosePanel);
        // Both play buttons only close the panel; Open decides which one is visible.
        MV.play2_button.onClick.AddListener(ClosePanel);
        // The ad button goes through AddBallPlayGame, which closes the panel only after a video
        // reports success.
        MV.addball_button.onClick.AddListener(AddBallPlayGame);
    }

    /// <summary>
    /// 更新界面文字
    /// </summary>
    public override void UpdateLanguage()
    {
        MV.play_text.text = VTools.GetLanguageText(130001);
        MV.addball_text.text = VTools.GetLanguageText(130001);
    }

    /// <summary>
    /// 打开界面
    /// </summary>
    /// <param name="direct"></param>
    /// <param name="args"></param>
    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);

        // args[0] must be an MGameStartPanelArgs. Any other object becomes null through the 'as'
        // cast, and the next line then throws on panelargs.level.
        panelargs = args[0] as MGameStartPanelArgs;

        //显示二选一
        bool isFirstGameTag = false;             //是否是首次进入
        // A stored score of 0 for this level counts as never played, so a first attempt always
        // gets the single play button.
        if (V.ArchiveModule<MArchiveModule>().GetStageScoreByIndexFormJson(panelargs.level) == 0)
        {
            isFirstGameTag = true;
        }
        // The ad choice needs both a loaded 'gift' reward ad and the 'incentive_ad' switch turned
        // on.
        bool rewardstag = MagicSingleton<SDKManager>.Instance.HasRewardAd("gift") && MagicSingleton<SDKManager>.Instance.SwitchState("incentive_ad"); ;//广告是否加载成功
        //显示按钮
        if (rewardstag && !isFirstGameTag)
        {
            // Replay with an ad available: hide the single button and show the plain-play and
            // add-ball pair.
            MV.play_button.gameObject.SetActive(false);
            MV.play2_button.gameObject.SetActive(true);
            MV.addball_button.gameObject.SetActive(true);
        }
        else
        {
            MV.play_button.gameObject.SetActive(true);
            MV.play2_button.gameObject.SetActive(false);
            MV.addball_button.gameObject.SetActive(false);
        }

        //计算方块的高度,修正滚动条的大小
        float jsheight = (panelargs.typeArrays.GetLength(0) - 2) * bsize;
        // The vertex pass draws the last two rows below y = 0, so the top of row 0 sits at (rows -
        // 2) * 60. The content is that tall, but never shorter than the viewport. The anchored
        // offset jsheight - _svHeight then shows the bottom of the grid first. Example: 12 rows
        // give 600, so the content is 600 tall with offset 80. 8 rows give 360, so the content
        // stays 520 tall with offset -160.
        MV.sv_scrollrect.content.sizeDelta = new Vector2(0, jsheight > _svHeight ? jsheight : _svHeight);
        //修正下所有道具和方块需要向上移动的距离
        MV.sv_scrollrect.content.anchoredPosition = new Vector2(0, jsheight - _svHeight);
    }

    public override void Opened()
    {
        // Geometry is built after the base Opened, using the panelargs that Open stored.
        base.Opened();
        //一系列方块需要用到的item
        CaculateVertForImageEffect();
    }

    //关闭开始界面
    private void ClosePanel()
    {
        // When the archive's MFirstEntryLevel_01 flag is set, level 5 is reported through
        // MagicSDKUtil before the panel closes.
        if (V.ArchiveModule<MArchiveModule>().MFirstEntryLevel_01)
        {
            MagicSDKUtil.MagicUMSetPlayerLevel(5);
        }
        //关闭界面
        V.UIModule().ClosePanel<MGameStartPanel>();
    }

    /// <summary>
    /// 添加球开局
    /// </summary>
    private void AddBallPlayGame()
    {
        // Only the 'gift' ad's availability is checked here, not the 'incentive_ad' switch that
        // Open also required.
        if (MagicSingleton<SDKManager>.Instance.HasRewardAd("gift"))
        {
            // The success callback is registered under 'video' before ShowVideo is called, so it
            // is in place when the video finishes.
            MagicSingleton<SDKManager>.Instance.AddAction("video", VideoNextSuccessed);
            //视频加载更多方式
            MagicSingleton<SDKManager>.Instance.ShowVideo("gift");
        }
        else
        {

            //显示错误提示界面
            V.UIModule().OpenPanel<MErrorTipPanel>(loadArgs: new ErrorTipArgs(
                VTools.GetLanguageText(102009)
                , V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_caveat"))); // 增加错误提示界面资源;

        }
        return;
    }
    /// <summary>
    /// 视频播放成功
    /// </summary>
    private void VideoNextSuccessed()
    {
        // Runs as the 'video' action set up in AddBallPlayGame. It re-enables the add-ball button,
        // reports one use at cost 0, adds five extra balls and closes the panel. currentScene must
        // be a GamingScene, or gs is null when the balls are added.
        MV.addball_button.interactable = true;
        MagicSDKUtil.MagicUMUse("videoaddball", 1, 0);

        GamingScene gs = V.SceneMudule().currentScene as GamingScene;
        gs.ballMgr.AddExtraBallsCount(5);
        //关闭界面
        V.UIModule().ClosePanel<MGameStartPanel>();
    }

    /// <summary>
    /// 播放失败
    /// </summary>
    private void VideoFailed()
    {
        // Re-enables the add-ball button and opens the error tip with text 102012, passing direct
        // as true.
        MV.addball_button.interactable = true;
        V.UIModule().OpenPanel<MErrorTipPanel>(direct: true, loadArgs: new ErrorTipArgs(//显示错误提示界面
                        VTools.GetLanguageText(102012)
                        , V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "img_caveat"))); // 增加错误提示界面资源;

    }

    /// <summary>
    /// Calculates the vertex for image effect.
    /// </summary>
    private void CaculateVertForImageEffect()
    {
        //计数
        int bcount = 0;
        //点的坐标,一个正方形4个
        Dictionary<int, Vector2[]> bPosDic = new Dictionary<int, Vector2[]>();
        //点的坐标,一个正方形4个
        int rccount = 0;
        // Each dictionary is keyed 0, 1, 2, … by its own counter. bPosDic mixes four-point quads
        // for merged runs with three-point triangles. rcPosDic, rrPosDic, rrcPosDic and sPosDic
        // hold four-point squares for cell types 19, 18, 20 and 24.
        Dictionary<int, Vector2[]> rcPosDic = new Dictionary<int, Vector2[]>();
        //点的坐标,一个正方形4个
        int rrcount = 0;
        Dictionary<int, Vector2[]> rrPosDic = new Dictionary<int, Vector2[]>();
        //点的坐标,一个正方形4个
        int rrccount = 0;
        Dictionary<int, Vector2[]> rrcPosDic = new Dictionary<int, Vector2[]>();
        //点的坐标,一个正方形4个
        int scount = 0;
        Dictionary<int, Vector2[]> sPosDic = new Dictionary<int, Vector2[]>();
        //是否属于通过 block连接一个子 的状态
        bool isConnect = false;
        // True once the left edge of the current run of joined blocks has been written into
        // sectionCorners.
        bool isSectionStart = false;//搜索一个区域的开始
        //点的坐标，一个正方形4个
        Vector2[] sectionCorners = new Vector2[4];
        //行开始坐标
        int rowstart = panelargs.typeArrays.GetLength(0) - 1;
        // y is the preview row, starting at -2 for the last array row and rising by one per row
        // upward. Cell (row r, column i) covers x from (i - 4.5) * 60 to (i - 3.5) * 60 and y from
        // y * 60 to (y + 1) * 60. Example: with 12 rows, row 11 spans -120 to -60 and row 0 spans
        // 540 to 600. That matches the 600 content height from Open. With nine columns, x runs
        // from -270 to 270.
        int y = -2;
        while (rowstart >= 0)
        {
            // A run of joinable blocks never continues across rows; each row starts with no open
            // run.
            isConnect = false;
            isSectionStart = false;
            for (int i = 0; i < panelargs.typeArrays.GetLength(1); i++)
            {
                int tempType = panelargs.typeArrays[rowstart, i];
                //方块 类型为 1 2 7 8 9 10 的都属于能够合并起来的方块
                if (tempType == 1 || tempType == 2
                    || tempType == 7 || tempType == 8
                    || tempType == 9 || tempType == 10)
                {
                    // A joinable cell only marks the run as open. The left edge is written below
                    // on the run's first cell. The right edge is written when the run meets a
                    // non-joinable cell or the row end.
                    isConnect = true;
                }
                else
                {
                    // A joinable run just ended at column i, so its right edge is this cell's left
                    // edge. Corners are stored bottom-left, top-left, top-right, bottom-right.
                    // Example: types [1,1,0,…] at y = 0 give (-270,0), (-270,60), (-150,60),
                    // (-150,0).
                    if (isConnect)
                    {
                        //刚才记录的时需要结束的值
                        sectionCorners[2] = new Vector2((i - sizeH) * bsize, (y + 1) * bsize);
                        sectionCorners[3] = new Vector2((i - sizeH) * bsize, y * bsize);
                        //刚才记录的是醉倒的坐标，需要开始下一个了
                        bPosDic.Add(bcount, sectionCorners);
                        bcount++;
                        // A fresh array is needed because the dictionary keeps a reference to the
                        // one just added.
                        sectionCorners = new Vector2[4];
                        isSectionStart = false;
                    }
                    isConnect = false;
                    // Any type not listed below, such as 0, only closes a run and adds no shape.
                    if (tempType == 3)
                    {
                        // Types 3 to 6 are half-cell right triangles that share bPosDic and its
                        // counter with the quads. Type 3 keeps the bottom-left, top-left and
                        // bottom-right corners. Type 6 keeps bottom-left, top-left and top-right.
                        // Type 4 keeps bottom-left, top-right and bottom-right. Type 5 keeps
                        // top-left, top-right and bottom-right.
                        Vector2[] triangle = new Vector2[3];
                        triangle[0] = new Vector2((i - sizeH) * bsize, y * bsize);
                        triangle[1] = new Vector2((i - sizeH) * bsize, (y + 1) * bsize);
                        triangle[2] = new Vector2((i - sizeH + 1) * bsize, y * bsize);
                        bPosDic.Add(bcount, triangle);
                        bcount++;
                    }
                    else if (tempType == 6)
                    {
                        Vector2[] triangle = new Vector2[3];
                        triangle[0] = new Vector2((i - sizeH) * bsize, y * bsize);
                        triangle[1] = new Vector2((i - sizeH) * bsize, (y + 1) * bsize);
                        triangle[2] = new Vector2((i - sizeH + 1) * bsize, (y + 1) * bsize);
                        bPosDic.Add(bcount, triangle);
                        bcount++;
                    }
                    else if (tempType == 4)
                    {
                        Vector2[] triangle = new Vector2[3];
                        triangle[0] = new Vector2((i - sizeH) * bsize, y * bsize);
                        triangle[1] = new Vector2((i - sizeH + 1) * bsize, (y + 1) * bsize);
                        triangle[2] = new Vector2((i - sizeH + 1) * bsize, y * bsize);
                        bPosDic.Add(bcount, triangle);
                        bcount++;
                    }
                    else if (tempType == 5)
                    {
                        Vector2[] triangle = new Vector2[3];
                        triangle[0] = new Vector2((i - sizeH) * bsize, (y + 1) * bsize);
                        triangle[1] = new Vector2((i - sizeH + 1) * bsize, (y + 1) * bsize);
                        triangle[2] = new Vector2((i - sizeH + 1) * bsize, y * bsize);
                        bPosDic.Add(bcount, triangle);
                        bcount++;
                    }
                    //道具16-26
                    else if (tempType == 19)
                    {
                        // Prop cells get a 32-unit square centred in the cell, with corners in the
                        // same order; psize / 2 is the integer 16. Example: column 4 at y = 0 has
                        // centre (0,30), giving (-16,14), (-16,46), (16,46), (16,14). Reusing
                        // sectionCorners is possible here because any open run was closed and
                        // replaced above.
                        sectionCorners[0] = new Vector2((i - sizeH + 0.5f) * bsize - psize / 2, (y + 0.5f) * bsize - psize / 2);
                        sectionCorners[1] = new Vector2((i - sizeH + 0.5f) * bsize - psize / 2, (y + 0.5f) * bsize + psize / 2);
                        sectionCorners[2] = new Vector2((i - sizeH + 0.5f) * bsize + psize / 2, (y + 0.5f) * bsize + psize / 2);
                        sectionCorners[3] = new Vector2((i - sizeH + 0.5f) * bsize + psize / 2, (y + 0.5f) * bsize - psize / 2);
                        rcPosDic.Add(rccount, sectionCorners);
                        rccount++;
                        sectionCorners = new Vector2[4];
                    }
                    else if (tempType == 18)
                    {
                        sectionCorners[0] = new Vector2((i - sizeH + 0.5f) * bsize - psize / 2, (y + 0.5f) * bsize - psize / 2);
                        sectionCorners[1] = new Vector2((i - sizeH + 0.5f) * bsize - psize / 2, (y + 0.5f) * bsize + psize / 2);
                        sectionCorners[2] = new Vector2((i - sizeH + 0.5f) * bsize + psize / 2, (y + 0.5f) * bsize + psize / 2);
                        sectionCorners[3] = new Vector2((i - sizeH + 0.5f) * bsize + psize / 2, (y + 0.5f) * bsize - psize / 2);
                        rrPosDic.Add(rrcount, sectionCorners);
                        rrcount++;
                        sectionCorners = new Vector2[4];
                    }
                    else if (tempType == 20)
                    {
                        sectionCorners[0] = new Vector2((i - sizeH + 0.5f) * bsize - psize / 2, (y + 0.5f) * bsize - psize / 2);
                        sectionCorners[1] = new Vector2((i - sizeH + 0.5f) * bsize - psize / 2, (y + 0.5f) * bsize + psize / 2);
                        sectionCorners[2] = new Vector2((i - sizeH + 0.5f) * bsize + psize / 2, (y + 0.5f) * bsize + psize / 2);
                        sectionCorners[3] = new Vector2((i - sizeH + 0.5f) * bsize + psize / 2, (y + 0.5f) * bsize - psize / 2);
                        rrcPosDic.Add(rrccount, sectionCorners);
                        rrccount++;
                        sectionCorners = new Vector2[4];
                    }
                    else if (tempType == 24)
                    {
                        sectionCorners[0] = new Vector2((i - sizeH + 0.5f) * bsize - psize / 2, (y + 0.5f) * bsize - psize / 2);
                        sectionCorners[1] = new Vector2((i - sizeH + 0.5f) * bsize - psize / 2, (y + 0.5f) * bsize + psize / 2);
                        sectionCorners[2] = new Vector2((i - sizeH + 0.5f) * bsize + psize / 2, (y + 0.5f) * bsize + psize / 2);
                        sectionCorners[3] = new Vector2((i - sizeH + 0.5f) * bsize + psize / 2, (y + 0.5f) * bsize - psize / 2);
                        sPosDic.Add(scount, sectionCorners);
                        scount++;
                        sectionCorners = new Vector2[4];
                    }
                }
                //刚才是空白，但是没记录，需要记录
                if (isConnect && !isSectionStart)
                {
                    // Left edge of a new run, written only on its first joinable cell.
                    sectionCorners[0] = new Vector2((i - sizeH) * bsize, y * bsize);
                    sectionCorners[1] = new Vector2((i - sizeH) * bsize, (y + 1) * bsize);
                    isSectionStart = true;
                }
            }
            //刚才记录的时需要结束的值
            if (isConnect)//上一个是非空白状态需要记录结束的点
            {
                // A run that reaches the row end gets its right edge at the grid width, for
                // example (9 - 4.5) * 60 = 270 for nine columns. isSectionStart is reset at the
                // top of the next row.
                sectionCorners[2] = new Vector2((panelargs.typeArrays.GetLength(1) - sizeH) * bsize, (y + 1) * bsize);
                sectionCorners[3] = new Vector2((panelargs.typeArrays.GetLength(1) - sizeH) * bsize, y * bsize);
                //刚才记录的是醉倒的坐标，需要开始下一个了
                bPosDic.Add(bcount, sectionCorners);
                bcount++;
                sectionCorners = new Vector2[4];
            }
            rowstart--;
            y++;
        }

        //将方块对应的点设置到 下面的item的中去
        MGameStartBlockImageEffect bimgeffect = MV.blocks_image.GetComponent<MGameStartBlockImageEffect>();
        // Block shapes go to the block image effect. Each prop list goes to its own
        // MGameStartPropImageEffect on a separate image.
        bimgeffect.RefreshImageEffect(bPosDic);
        //加速能量对应的点设置到 下面的item的中去（不再使用此加速能量）
        MGameStartPropImageEffect rcimgeffect = MV.rayc_image.GetComponent<MGameStartPropImageEffect>();
        rcimgeffect.RefreshImageEffect(rcPosDic);
        //清除行能量对应的点设置到 下面的item的中去
        MGameStartPropImageEffect rrimgeffect = MV.rayr_image.GetComponent<MGameStartPropImageEffect>();
        rrimgeffect.RefreshImageEffect(rrPosDic);
        //清除行加速能量对应的点设置到 下面的item的中去
        MGameStartPropImageEffect rrcimgeffect = MV.raycr_image.GetComponent<MGameStartPropImageEffect>();
        rrcimgeffect.RefreshImageEffect(rrcPosDic);
        //星散的点对应的点设置到 下面的item的中去
        MGameStartPropImageEffect simgeffect = MV.scatter_image.GetComponent<MGameStartPropImageEffect>();
        simgeffect.RefreshImageEffect(sPosDic);
    }
}
