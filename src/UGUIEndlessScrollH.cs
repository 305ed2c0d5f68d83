/*
 * Lays out a data list as a horizontally scrolling grid inside a ScrollRect, filling each column
 * with a fixed number of rows. In endless mode it keeps only a sliding window of columns built.
 * The constructor sets up the ScrollRect and calls InitScrollRect, which builds either that window
 * or every column. When the data holds more columns than the window, OnScrollRectValueChange is
 * hooked to onValueChanged and passes the first visible column to OnItemListChange. That method
 * hides columns leaving the window, parks their items in a reuse list, and refills entering
 * columns from it, calling the creation delegate only when the list is empty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using Dalmevia;

/// <summary>
/// T is the UI item that shows one M. Items are placed through recttransform and updated through
/// HideCompSelf, RefleshCompMessage and RefleshMessageSelf.
/// </summary>
public class UGUIEndlessScrollH<T, M> : IEndlessScroll where T : VPoolUIComponent, IEndlessScrollComp<M>
{
    #region 外部自定义的参数
    /// <summary>
    /// 列隐藏前置数量（）
    /// </summary>
    public int _hideColumnCount = 1;

    /// <summary>
    /// 每列的项数
    /// </summary>
    private int _rowMax = 1;

    /// <summary>
    /// 每个Item的Prefab的尺寸（锚点设置为0左上角）
    /// </summary>
    private Vector2 _standSize = new Vector2(650, 100);

    /// <summary>
    /// 视图的长度
    /// </summary>
    private float _viewLength = 1280;

    /// <summary>
    /// 每个Item包含的内边距（int left,int right,int top,int bottom）
    /// </summary>
    public RectOffset _itemPadding = new RectOffset(10, 10, 10, 10);
    #endregion

    // 滚动框
    private ScrollRect _scrollRect;

    // Content Trans
    private RectTransform _content;

    // Viewport rect Transform
    private RectTransform _viewRect;

    // 委托用来创建Item
    private Func<M, T> _createItemFunc;

    /// <summary>
    /// 单个Item的宽高
    /// </summary>
    private Vector2 _itemSize;

    /// <summary>
    /// Built columns, keyed by 1-based column number. Each list holds that column's items in row
    /// order, and the last column holds fewer than _rowMax when the data count is not a multiple of
    /// it.
    /// </summary>
    private Dictionary<int, List<T>> _dictToShowingItem = new Dictionary<int, List<T>>();
    /// <summary>
    /// Hidden items waiting for reuse. Released items are appended at the end and taken back from
    /// index 0, and DoDestroyAllItemEntity destroys whatever is left here.
    /// </summary>
    private List<T> _tempItemList = new List<T>();

    // 保存数据的物件
    private List<M> _rankInfoDataList = new List<M>();

    #region 初始化和刷新相关
    /// <summary>
    /// First visible column last handled by OnItemListChange. A larger new value releases columns
    /// on the left, a smaller one releases columns on the right, and an equal one skips all work.
    /// </summary>
    private int lastIndex = 0;

    /// <summary>
    /// 滚动条显示的列数
    /// </summary>
    private int _showColumnCount;
    /// <summary>
    /// True keeps row 0 at the top of every column. False flips even-numbered columns, so the data
    /// order snakes up and down (see GetPositionByIndex).
    /// </summary>
    private bool _sortType;

    /// <summary>
    /// Equals ceil(data count / _rowMax) and is set only in InitScrollRect.
    /// </summary>
    public int _itemAllColumnCount;
    /// <summary>
    /// The data list is kept by reference, but all counts come from its Count when InitScrollRect
    /// runs, so items added later are not laid out. Anchoring content to the left edge and
    /// stretching it vertically makes anchoredPosition.x the scroll offset read in
    /// OnScrollRectValueChange.
    /// </summary>
    public UGUIEndlessScrollH(ScrollRect scrollRect,float viewLength, int rowCount, Vector2 standSize, RectOffset padding,
        List<M> dataList, bool isEndless, Func<M,T> func, bool sortType = true)
    {
        _scrollRect = scrollRect;
        _scrollRect.content.anchorMin = new Vector2(0, 0);
        _scrollRect.content.anchorMax = new Vector2(0, 1);
        _scrollRect.horizontal = true;
        _scrollRect.vertical = false;

        _content = _scrollRect.content;
        _viewRect = _scrollRect.viewport;

        _viewLength = viewLength;
        _rowMax = rowCount;
        _standSize = standSize;
        _itemPadding = padding;
        _rankInfoDataList = dataList;
        _createItemFunc = func;
        _sortType = sortType;
        InitScrollRect(isEndless);
    }

    public void InitScrollRect(bool isEndless)
    {
        // A cell is the prefab size plus padding on both sides. For example, 650x100 with 10 on
        // every side gives a 670x120 cell.
        _itemSize = _standSize;
        _itemSize.x += _itemPadding.left + _itemPadding.right;
        _itemSize.y += _itemPadding.top + _itemPadding.bottom;

        Debug.LogWarning("_levelInfoDataList = " + _rankInfoDataList.Count);

        // Dividing as float before rounding up counts a partial last column. For example, 25 items
        // in 3 rows give 9 columns.
        _itemAllColumnCount = Mathf.CeilToInt((float)_rankInfoDataList.Count / _rowMax);

        // This is the number of columns needed to cover the view. For example, 1280 / 670 rounds
        // up to 2.
        _showColumnCount = Mathf.CeilToInt(_viewLength / _itemSize.x);

        _content.sizeDelta = new Vector2(_itemSize.x * _itemAllColumnCount, _content.sizeDelta.y);

        if (isEndless)
        {
            // Builds the visible columns plus _hideColumnCount spares on each side, or every
            // column if there are fewer. For example, with 9 columns, 2 shown and 1 hidden, this
            // gives min(9, 4) = 4, so columns 1 to 4.
            int num = _itemAllColumnCount > _showColumnCount + _hideColumnCount * 2 ? _showColumnCount + _hideColumnCount * 2 : _itemAllColumnCount;
            for (int column = 1; column <= num; column++)
            {
                if (column <= 0 || column > _itemAllColumnCount)
                    return;

                if (!_dictToShowingItem.ContainsKey(column))
                {
                    List<T> list = new List<T>();
                    for (int row = 0; row < _rowMax; row++)
                    {                     
                        // The data index is (column - 1) * _rowMax + row because columns start at
                        // 1. The bounds check leaves the tail of the last column empty.
                        if (_rankInfoDataList.Count > ((column - 1) * _rowMax + row))
                        {
                            T info = _createItemFunc(_rankInfoDataList[(column - 1) * _rowMax + row]);
                            info.recttransform.anchoredPosition = GetPositionByIndex(column, row);
                            list.Add(info);
                        }
                    }
                    _dictToShowingItem.Add(column, list);
                }
                else
                {
                    Debug.LogError(column + "已经存在！");
                }
            }
            // Recycling is only needed when some columns were left unbuilt. Otherwise the fully
            // built content scrolls as it is, with no listener.
            if (_itemAllColumnCount > _showColumnCount + _hideColumnCount * 2)
            {
                _scrollRect.onValueChanged.AddListener(OnScrollRectValueChange);
            }
            else
            {
                Debug.Log("_itemAllColumnCount 的总数量少于预计数量，不启用无限循环");
            }
        }
        else
        {
            // Non-endless mode builds every column up front and never recycles.
            for (int column = 1; column <= _itemAllColumnCount; column++)
            {
                if (!_dictToShowingItem.ContainsKey(column))
                {
                    List<T> list = new List<T>();
                    for (int row = 0; row < _rowMax; row++)
                    {
                        if (_rankInfoDataList.Count > ((column - 1) * _rowMax + row))
                        {
                            T info = _createItemFunc(_rankInfoDataList[(column - 1) * _rowMax + row]);
                            info.recttransform.anchoredPosition = GetPositionByIndex(column, row);
                            list.Add(info);
                        }
                    }
                    _dictToShowingItem.Add(column, list);
                }
                else
                {
                    Debug.LogError(column + "已经存在！");
                }
            }
        }
        lastIndex = 0;
    }
 
    /// <summary>
    /// x grows by one cell per column, so column 1 sits one cell width from the left edge. y
    /// centres the rows on the content's anchor: with 3 rows of 120, rows 0, 1 and 2 get y = 120, 0
    /// and -120. When _sortType is false, even columns use -120, 0 and 120.
    /// </summary>
    Vector2 GetPositionByIndex(int columnIndex, int rowIndex)
    {
        if(_sortType)
            return new Vector2(columnIndex * _itemSize.x, (-rowIndex + (_rowMax - 1) / 2f) * _itemSize.y);
        else
        {
            if (columnIndex % 2 == 0)
                return new Vector2(columnIndex * _itemSize.x, (rowIndex - (_rowMax - 1) / 2f) * _itemSize.y);
            return new Vector2(columnIndex * _itemSize.x, (-rowIndex + (_rowMax - 1) / 2f) * _itemSize.y);
        }
    }
    #endregion
    #region  功能实现相关

    void OnScrollRectValueChange(Vector2 vect)
    {
        // Skips updates while content is past the left edge (x > 0) or past the far end, such as
        // during elastic overshoot.
        if (_content.anchoredPosition.x > 0 || _content.anchoredPosition.x < -(_content.sizeDelta.x - _viewRect.sizeDelta.x)) 
        {
            Debug.Log("超出范围了，不变化！");
            return;
        }

        // Content moves left as the view scrolls right, so |x| divided by cell width, rounded up,
        // gives the first column. For example, x = -700 with 670-wide cells gives 2.
        int index = Mathf.CeilToInt(Mathf.Abs(_content.anchoredPosition.x) / _itemSize.x);//获得第一列的列数
        OnItemListChange(index);
        // Once speed drops below 5, zeroing velocity ends the inertia glide at once.
        if (Mathf.Abs(_scrollRect.velocity.x) < 5)
        {
            Debug.Log("停止滚动");
            _scrollRect.velocity = Vector2.zero;
        }
    }

    /// <summary>
    /// 数量总表发生变化时触发
    /// </summary>
    void OnItemListChange(int index)
    {
        if (lastIndex == index)
            return;

        // The window spans index - _hideColumnCount - 1 to index + _hideColumnCount +
        // _showColumnCount. For example, with index 5, 1 hidden and 2 shown, the window is 3 to 8.
        // Moving forward fills 3 to 7, and moving back fills 8 down to 3.
        int expectMinIndex = index - _hideColumnCount - 1;
        int expectMaxIndex = index + _hideColumnCount + _showColumnCount;

        if (lastIndex < index)
        {
            // Columns below the window are hidden and moved to the reuse list rather than
            // destroyed. Key 0 never exists, since columns start at 1.
            for (int column = 0; column < expectMinIndex; column++)
            {
                if (_dictToShowingItem.ContainsKey(column))
                {
                    List<T> infoList = null;
                    _dictToShowingItem.TryGetValue(column, out infoList);
                    _dictToShowingItem.Remove(column);
                    for (int rowIndex = 0; rowIndex < infoList.Count; rowIndex++)
                    {
                        infoList[rowIndex].HideCompSelf();
                        _tempItemList.Add(infoList[rowIndex]);
                    }
                }
            }

            for (int column = expectMinIndex; column < expectMaxIndex; column++)
            {
                // This return ends the whole method, not just this loop, so lastIndex keeps its
                // previous value.
                if (column <= 0 || column > _itemAllColumnCount)//超过上限或下限
                {
                    return;
                }
                if (!_dictToShowingItem.ContainsKey(column))
                {
                    List<T> infoList = new List<T>();
                    for (int row = 0; row < _rowMax; row++)
                    {
                        if (_rankInfoDataList.Count > ((column - 1) * _rowMax + row))
                        {
                            // A new item is created only when no released one remains. It is
                            // pushed into the reuse list so the next lines handle it like a
                            // recycled item, including the RefleshCompMessage call.
                            if (_tempItemList.Count == 0)
                            {
                                T info = _createItemFunc(_rankInfoDataList[(column - 1) * _rowMax + row]);
                                _tempItemList.Add(info);
                            }

                            T refleshInfo = _tempItemList[0];
                            refleshInfo.recttransform.anchoredPosition = GetPositionByIndex(column, row);
                            refleshInfo.RefleshCompMessage(_rankInfoDataList[(column - 1) * _rowMax + row]);
                            infoList.Add(refleshInfo);

                            _tempItemList.RemoveAt(0);
                        }
                    }
                    _dictToShowingItem.Add(column, infoList);
                }

            }
        }
        else
        {
            // Walks down from the last column, releasing every built column above the window.
            for (int column = _itemAllColumnCount; column > expectMaxIndex; column--)
            {
                if (_dictToShowingItem.ContainsKey(column))
                {
                    List<T> infoList = null;
                    _dictToShowingItem.TryGetValue(column, out infoList);
                    _dictToShowingItem.Remove(column);
                    for (int rowIndex = 0; rowIndex < infoList.Count; rowIndex++)
                    {
                        infoList[rowIndex].HideCompSelf();
                        _tempItemList.Add(infoList[rowIndex]);
                    }
                }
            }

            // Fills the window right to left. Columns past the last one are skipped, and it stops
            // at column 0.
            for (int column = expectMaxIndex; column >= expectMinIndex; column--)
            {
                if (column > _itemAllColumnCount)//超过上限
                {
                    continue;
                }
                if (column <= 0)//超过下限
                {
                    return;
                }
                if (!_dictToShowingItem.ContainsKey(column))
                {
                    List<T> infoList = new List<T>();
                    for (int row = 0; row < _rowMax; row++)
                    {
                        if (_rankInfoDataList.Count > ((column - 1) * _rowMax + row))
                        {
                            if (_tempItemList.Count == 0)
                            {
                                Debug.Log("实例化的Item不够用了！！");
                                T info = _createItemFunc(_rankInfoDataList[(column - 1) * _rowMax + row]);
                                _tempItemList.Add(info);
                            }

                            T refleshInfo = _tempItemList[0];
                            refleshInfo.recttransform.anchoredPosition = GetPositionByIndex(column, row);
                            refleshInfo.RefleshCompMessage(_rankInfoDataList[(column - 1) * _rowMax + row]);
                            infoList.Add(refleshInfo);

                            _tempItemList.RemoveAt(0);
                        }
                    }
                    _dictToShowingItem.Add(column, infoList);
                }

            }
        }
        // Recorded only when the fill loop runs to its end without returning.
        lastIndex = index;
    }

    /// <summary>
    /// 回到最左方
    /// </summary>
    public void ResetItemPostion()
    {
        // Zeroing velocity first stops inertia from carrying the content away from the left edge
        // again.
        _scrollRect.velocity = Vector2.zero;
        _content.anchoredPosition = Vector2.zero;
    }

    public void GoToItemPosition(int index)
    {
        _scrollRect.velocity = Vector2.zero;
        // Integer division turns a data index into a 0-based column. For example, index 20 with 3
        // rows is column 6.
        int leftColumn = index / _rowMax;
        // Targets within half a view of the start snap to the left edge. Others set x =
        // -(leftColumn - 2) * cell width, so column 6 with 670-wide cells gives x = -2680.
        if (leftColumn < _showColumnCount / 2)
        {
            _content.anchoredPosition = Vector2.zero;
            leftColumn = 0;
        }
        else
        {
            _content.anchoredPosition = new Vector2(-(leftColumn - 2) * _itemSize.x, 0);
        }
        // Rebuilds the window directly only when some columns are unbuilt, which happens only in
        // recycling mode.
        if (_dictToShowingItem.Count < _itemAllColumnCount)
            OnItemListChange(leftColumn);
    }

    /// <summary>
    /// Refreshes built items only. Items parked in the reuse list are not touched.
    /// </summary>
    public void RefleshAllShowingItemsState()
    {
        foreach (List<T> comp in _dictToShowingItem.Values)
        {
            for (int i = 0; i < comp.Count; i++)
            {
                comp[i].RefleshMessageSelf();
            }
        }
    }

    /// <summary>
    /// 获得当前的组件
    /// </summary>
    /// <param name="column"></param>
    /// <param name="row"></param>
    /// <param name="result"></param>
    /// <returns></returns>
    public bool TryToGetScrollItemByIndex(int column, int row, out T result)
    {
        // column is the 1-based dictionary key and row a 0-based index within it. Returns false
        // when that column is not built, the row is past its last item, or the slot is null.
        result = null;
        List<T> temp = null;
        if (_dictToShowingItem.TryGetValue(column, out temp) && temp.Count > row)
        {
            result = temp[row];
            if (result != null)
            {
                return true;
            }

        }
        return false;
    }

    public void RemoveEndlessControll()
    {
        _scrollRect.onValueChanged.RemoveListener(OnScrollRectValueChange);
        DoDestroyAllItemEntity();
    }

    /// <summary>
    /// Destroys built and pooled items alike, skipping null entries and those already marked
    /// isDestroyed, then empties both collections.
    /// </summary>
    private void DoDestroyAllItemEntity()
    {
        foreach (List<T> comp in _dictToShowingItem.Values)
        {
            for (int i = 0; i < comp.Count; i++)
            {
                if (comp[i] != null)
                    if (!comp[i].isDestroyed)
                    {
                        comp[i].DoDestroy();
                    }
            }
        }
        _dictToShowingItem.Clear();
        for (int i = 0; i < _tempItemList.Count; i++)
        {
            if (_tempItemList[i] != null)
                if (!_tempItemList[i].isDestroyed)
                {
                    _tempItemList[i].DoDestroy();
                }
        }
        _tempItemList.Clear();
    }
    #endregion
}
