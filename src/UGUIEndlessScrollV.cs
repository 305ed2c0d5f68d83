/*
 * Lays out a data list as a vertically scrolling grid inside a ScrollRect, filling each row with a
 * fixed number of columns. In endless mode it keeps only a sliding window of rows built. The
 * constructor sets up the ScrollRect and calls InitScrollRect, which builds either that window or
 * every row; a listener is added only when rows outnumber the window. On each scroll,
 * OnScrollRectValueChange turns the content offset into a first-row number for OnItemListChange.
 * That method hides rows leaving the window, parks their items in a reuse list, and refills
 * entering rows from it, calling the creation delegate only when the list is empty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using Dalmevia;

/// <summary>
/// Each T displays one M. The shared list of items and their 1-based row keys ties the layout,
/// recycling, lookup and teardown methods together.
/// </summary>
public class UGUIEndlessScrollV<T,M> : IEndlessScroll where T : VPoolUIComponent ,IEndlessScrollComp<M>
{
#region 外部自定义的参数
    /// <summary>
    /// 行隐藏前置数量（）
    /// </summary>
    public int _hideRowCount = 1;
     
    /// <summary>
    /// 一行包含的列数
    /// </summary>
    public int _columnMax = 1;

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
    public RectOffset _itemPadding = new RectOffset(0, 0, 10, 10);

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
    /// Equals ceil(data count / _columnMax), computed only in InitScrollRect.
    /// </summary>
    public int _itemAllRowCount;

    /// <summary>
    /// 单个Item的宽高
    /// </summary>
    private Vector2 _itemSize;
    /// <summary>
    /// 滚动条显示的行数
    /// </summary>
    private int _showRowCount;

    /// <summary>
    /// Built rows, keyed by 1-based row number. Each list holds that row's items in column order,
    /// and the last row is shorter when the count does not divide evenly.
    /// </summary>
    private Dictionary<int, List<T>> _dictToShowingItem = new Dictionary<int, List<T>>();
    /// <summary>
    /// Pool of hidden items. Released items go to the end and are reused from index 0.
    /// </summary>
    private List<T> _tempItemList = new List<T>();

    // 保存数据的物件
    private List<M> _rankInfoDataList = new List<M>();

    #region 初始化和刷新相关
    /// <summary>
    /// First visible row last processed. Comparing it with the new row decides whether rows are
    /// released above or below the window.
    /// </summary>
    private int lastIndex = 0;
    /// <summary>
    /// False makes every even-numbered row run right to left, so the data order zigzags across
    /// rows.
    /// </summary>
    private bool _sortType;
    /// <summary>
    /// Content is anchored to the top and stretched horizontally, so anchoredPosition.y is the
    /// downward scroll offset. The data list is stored by reference, but its Count is read only
    /// during InitScrollRect.
    /// </summary>
    public UGUIEndlessScrollV(ScrollRect scrollRect,float viewLength,int columnCount,Vector2 standSize, RectOffset padding,
        List<M> dataList, bool isEndless, Func<M,T> func, bool sortType = true)
    {
        _scrollRect = scrollRect;
        _scrollRect.content.anchorMin = new Vector2(0, 1);
        _scrollRect.content.anchorMax = new Vector2(1, 1);
        _scrollRect.horizontal = false;
        _scrollRect.vertical = true;

        _content = _scrollRect.content;
        _viewRect = _scrollRect.viewport;

        _viewLength = viewLength;
        _columnMax = columnCount;
        _standSize = standSize;
        _itemPadding = padding;
        _rankInfoDataList = dataList;
        _createItemFunc = func;
        _sortType = sortType;
        InitScrollRect(isEndless);
    }

    public void InitScrollRect(bool isEndless)
    {
        Debug.Log("_levelInfoDataList = "+ _rankInfoDataList.Count);
        // Dividing as float keeps a partial last row. For example, 7 items in 2 columns give 4
        // rows.
        _itemAllRowCount = Mathf.CeilToInt((float)_rankInfoDataList.Count / _columnMax);
        _itemSize = _standSize;
        _itemSize.x += _itemPadding.left + _itemPadding.right;
        _itemSize.y += _itemPadding.top + _itemPadding.bottom;
        // Rows needed to fill the view. For example, 1280 / 120 rounds up to 11.
        _showRowCount = Mathf.CeilToInt(_viewLength / _itemSize.y);
        // Height covers every row plus one bottom padding. For example, 10 rows of 120 with 10
        // padding give 1210.
        _content.sizeDelta = new Vector2(_content.sizeDelta.x, _itemSize.y * _itemAllRowCount + _itemPadding.bottom);
        if (isEndless)
        {
            // Builds at most the shown rows plus _hideRowCount on each side. For example, with 11
            // shown and 1 hidden, rows 1 to 13 are built when there are more than 13.
            int num = _itemAllRowCount > _showRowCount + _hideRowCount * 2 ? _showRowCount + _hideRowCount * 2 : _itemAllRowCount;
            for (int row = 1;row<= num; row++)
            {
                if (row > _itemAllRowCount)
                    return;
                if (!_dictToShowingItem.ContainsKey(row))
                {
                    List<T> list = new List<T>();
                    for (int column = 0; column < _columnMax; column++)
                    {
                        // Data index is (row - 1) * _columnMax + column because rows start at 1.
                        // Slots past the data end stay empty.
                        if (_rankInfoDataList.Count > ((row - 1) * _columnMax + column))
                        {
                            T info = _createItemFunc(_rankInfoDataList[(row-1)*_columnMax + column]);
                            info.recttransform.anchoredPosition = GetPositionByIndex(column,row);
                            list.Add(info);
                        }
                    }
                    _dictToShowingItem.Add(row, list);
                }
                else
                {
                    Debug.LogError(row + "已经存在！");
                }
            }
            // A listener is attached only when rows were left unbuilt, since otherwise nothing
            // needs recycling.
            if (_itemAllRowCount > _showRowCount + _hideRowCount * 2)
            {
                _scrollRect.onValueChanged.AddListener(OnScrollRectValueChange);
            }
            else
            {
                Debug.Log(typeof(T).ToString() + "的_itemAllRowCount 的总数量少于预计数量，不启用无限循环");
            }
        }
        else
        {
            // Non-endless mode creates every row once and never swaps items.
            for (int row = 1; row <= _itemAllRowCount; row++)
            {
                if (!_dictToShowingItem.ContainsKey(row))
                {
                    List<T> list = new List<T>();
                    for (int column = 0; column < _columnMax; column++)
                    {
                        if (_rankInfoDataList.Count > ((row - 1) * _columnMax + column))
                        {
                            T info = _createItemFunc(_rankInfoDataList[(row - 1) * _columnMax + column]);
                            info.recttransform.anchoredPosition = GetPositionByIndex(column, row );
                            list.Add(info);
                        }
                    }
                    _dictToShowingItem.Add(row, list);
                }
                else
                {
                    Debug.LogError(row + "已经存在！");
                }
            }
            Debug.Log("不启用无限循环");
        }

        lastIndex = 0;
    }

    /// <summary>
    /// y = -rowIndex * cell height, so row 1 starts one cell below the top anchor. x centres the
    /// columns: with 3 columns of 670, columns 0, 1 and 2 get -670, 0 and 670. Even rows use 670, 0
    /// and -670 when _sortType is false.
    /// </summary>
    Vector2 GetPositionByIndex(int columnIndex,int rowIndex)
    {
        if (_sortType)
        {
            return new Vector2((columnIndex - (_columnMax - 1) / 2f) * _itemSize.x, -rowIndex* _itemSize.y);
        }
        else
        {
            if (rowIndex % 2 == 0)
            {
                return new Vector2((-columnIndex + (_columnMax - 1) / 2f) * _itemSize.x, -rowIndex* _itemSize.y);
            }
            return new Vector2((columnIndex - (_columnMax - 1) / 2f) * _itemSize.x, -rowIndex* _itemSize.y);
        }
 
    }
    #endregion
    #region  功能实现相关
    void OnScrollRectValueChange(Vector2 vect)
    {
        // Skips while content sits above the top (y < 0) or beyond content height minus viewport
        // height, such as during elastic overshoot.
        if (_content.anchoredPosition.y<0|| _content.anchoredPosition.y> _content.sizeDelta.y- _viewRect.sizeDelta.y)
        {
            return;
        }
       
        // y grows as the view scrolls down, so y / cell height rounded up is the first row. For
        // example, y = 250 with 120-high cells gives 3.
        int index = Mathf.CeilToInt(_content.anchoredPosition.y / _itemSize.y);//获得第一排的行数;
        OnItemListChange(index);

        // Below a speed of 5 the glide is cut to zero rather than left to decelerate.
        if (Mathf.Abs(_scrollRect.velocity.y) < 5)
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

        // With index 6, 1 hidden and 11 shown, the window is rows 4 to 18. Scrolling down fills
        // rows 4 to 17 after releasing rows 0 to 3. Scrolling up releases rows above 18 and fills
        // 18 down to 4.
        int expectMinIndex = index - _hideRowCount - 1;
        int expectMaxIndex = index + _hideRowCount + _showRowCount;
        if (lastIndex< index)
        {
            // Row 0 is never a key, so the useful releases start at row 1.
            for (int row = 0; row < expectMinIndex; row++)
            {
                if (_dictToShowingItem.ContainsKey(row))
                {
                    List<T> infoList = null;
                    _dictToShowingItem.TryGetValue(row, out infoList);
                    _dictToShowingItem.Remove(row);
                    for (int columnIndex = 0; columnIndex < infoList.Count; columnIndex++)
                    {
                        infoList[columnIndex].HideCompSelf();
                        _tempItemList.Add(infoList[columnIndex]);
                    }
                }
            }

            for (int row = expectMinIndex; row < expectMaxIndex; row++)
            {
                // This return leaves the method entirely, skipping the later lastIndex update.
                if(row <=0 || row> _itemAllRowCount)//超过上限或下限
                {
                    return;
                }
                if (!_dictToShowingItem.ContainsKey(row))
                {
                    List<T> infoList = new List<T>();
                    for (int column = 0; column < _columnMax; column++)
                    {
                        if (_rankInfoDataList.Count > ((row - 1) * _columnMax + column))
                        {
                            // When the pool is empty, a fresh item is created and pooled so it
                            // follows the same reposition-and-refresh path.
                            if (_tempItemList.Count == 0)
                            {
                                T info = _createItemFunc(_rankInfoDataList[(row - 1) * _columnMax + column]);
                                _tempItemList.Add(info);
                            }

                            T refleshInfo = _tempItemList[0];
                            refleshInfo.recttransform.anchoredPosition = GetPositionByIndex(column,row);
                            refleshInfo.RefleshCompMessage(_rankInfoDataList[(row - 1) * _columnMax + column]);
                            infoList.Add(refleshInfo);

                            // Taking from the front reuses the earliest released item first.
                            _tempItemList.RemoveAt(0);
                        }

                    }
                    _dictToShowingItem.Add(row, infoList);
                }
            }
        }
        else
        {
            // Counts down from the last row, hiding and pooling every built row below the window.
            for (int row = _itemAllRowCount; row > expectMaxIndex; row--)
            {
                if (_dictToShowingItem.ContainsKey(row))
                {
                    List<T> infoList = null;
                    _dictToShowingItem.TryGetValue(row, out infoList);
                    _dictToShowingItem.Remove(row);
                    for (int columnIndex = 0; columnIndex < infoList.Count; columnIndex++)
                    {
                        infoList[columnIndex].HideCompSelf();
                        _tempItemList.Add(infoList[columnIndex]);
                    }
                }
            }

            // Fills rows from the bottom of the window upward. Rows past the last one are skipped,
            // and it stops at row 0.
            for (int row = expectMaxIndex; row >= expectMinIndex; row--)
            {
                if (row > _itemAllRowCount)//超过上限
                {
                    continue;
                }
                if (row <= 0)//超过下限
                {
                    return;
                }
                if (!_dictToShowingItem.ContainsKey(row))
                {
                    List<T> infoList = new List<T>();
                    for (int column = 0; column < _columnMax; column++)
                    {
                        if (_rankInfoDataList.Count > ((row - 1) * _columnMax + column))
                        {
                            if (_tempItemList.Count == 0)
                            {
                                Debug.Log("实例化的Item不够用了！！");
                                T info = _createItemFunc(_rankInfoDataList[(row - 1) * _columnMax + column]);
                                _tempItemList.Add(info);
                            }

                            T refleshInfo = _tempItemList[0];
                            refleshInfo.recttransform.anchoredPosition = GetPositionByIndex(column, row);
                            refleshInfo.RefleshCompMessage(_rankInfoDataList[(row - 1) * _columnMax + column]);
                            infoList.Add(refleshInfo);

                            _tempItemList.RemoveAt(0);
                        }

                    }
                    _dictToShowingItem.Add(row, infoList);
                }
            }
        }

        // Reached only when the active fill loop completes without an early return.
        lastIndex = index;
    }

    /// <summary>
    /// 回到最上方
    /// </summary>
    public void ResetItemPostion()
    {
        // Clearing velocity stops inertia from moving the content off the top again.
        _scrollRect.velocity = Vector2.zero;
        _content.anchoredPosition = Vector2.zero;
    }

    public void GoToItemPosition(int index)
    {
        _scrollRect.velocity = Vector2.zero;
        // Integer division maps a data index to a 0-based row. For example, index 14 with 2
        // columns is row 7; with 11 rows shown, 7 >= 5, so y = (7 - 2) * 120 = 600.
        int leftRow = index /_columnMax;
        if (leftRow < _showRowCount / 2)
        {
            _content.anchoredPosition = Vector2.zero;
            leftRow = 0;
        }
        else
        {
            _content.anchoredPosition = new Vector2(0, (leftRow - 2) * _itemSize.y);
        }
        // Rebuilds directly because setting anchoredPosition may not raise onValueChanged before
        // the next frame. Only lists that recycle rows are rebuilt.
        if (_dictToShowingItem.Count < _itemAllRowCount)
            OnItemListChange(leftRow);
    }

    /// <summary>
    /// Only items in built rows are refreshed. Pooled items keep their last data until reused.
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
    /// <param name="row"></param>
    /// <param name="column"></param>
    /// <param name="result"></param>
    /// <returns></returns>
    public bool TryToGetScrollItemByIndex(int row,int column, out T result)
    {
        // row is the 1-based key and column a 0-based slot. The result is false for an unbuilt
        // row, a column past the row's end, or a null slot.
        result = null;
        List<T> temp = null;
        if (_dictToShowingItem.TryGetValue(row, out temp) && temp.Count > column)
        {
            result = temp[column];
            if(result != null)
            {
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// Afterwards the instance holds no items and ignores scrolling.
    /// </summary>
    public void RemoveEndlessControll()
    {
        _scrollRect.onValueChanged.RemoveListener(OnScrollRectValueChange);
        DoDestroyAllItemEntity();
    }

    /// <summary>
    /// Destroys both built and pooled items, skipping null ones and those already flagged
    /// isDestroyed, then clears both collections.
    /// </summary>
    private void DoDestroyAllItemEntity()
    {
        foreach (List<T> comp in _dictToShowingItem.Values)
        {
            for (int i = 0; i < comp.Count; i++)
            {
                if(comp[i]!=null)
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
