/*
 * Builds a vertical grid list inside a ScrollRect, where each row holds up to _columnMax items.
 * Row 1 is placed at the content's negative height, and each later row sits one cell height
 * higher. The constructor anchors the content to the top, stretched across the width, allows
 * vertical scrolling only, and calls InitScrollRect, which sizes the content and creates items
 * through the supplied factory. In endless mode a fixed window of rows is built:
 * OnScrollRectValueChange converts the vertical offset into a row index, and OnItemListChange
 * moves rows that leave the window into the _tempItemList pool and rebinds pooled items to rows
 * that enter it. _dictToShowingItem, _tempItemList and lastIndex carry that state between calls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using Dalmevia;

/// <summary>
/// 
/// UGUIEndlessScroll 不仅是 无限滚动列表  其物体预设体也是固定的 数量是固定的 ，索引是 有顺序
/// 使用它可以不限制 数据（比如什么都没有 ） 性能消耗非常少  列表可以倒着来 可创建 上下滑动 左右滑动（可自动生成物体） 
/// </summary>
public class UGUIEndlessScrollReverseV<T, M>:IEndlessScroll where T : VPoolUIComponent, IEndlessScrollComp<M>
{
    private ScrollRect _scrollRect;
    private RectTransform _content;
    private RectTransform _viewRect;
    private Func<M, T> _createItemFunc;
    private Vector2 _standSize = new Vector2(650, 100);//排行单元的标准长宽 
    private float _viewLength = 1280;//展示区域的宽高 
    public  int _itemAllRowCount = 0;//所有的行数
    private int _showRowCount = 0;//展示需要行数
    /// <summary>
    /// Spare rows kept above and below the visible window: endless mode pre-creates _showRowCount +
    /// 2 * _hideRowCount rows, and OnItemListChange widens its keep range by this amount at both
    /// ends.
    /// </summary>
    public  int _hideRowCount = 1;//额外备用的（除展示需要行数）行数 预备替换需要的
    private Vector2 _itemSize;//子物体的占用空间
    public  RectOffset _itemPadding = new RectOffset(0, 0, 10, 10);//子物体的内部间隔
    /// <summary>
    /// Keyed by 1-based row number; each list holds that row's items in column order, and the last
    /// row is short when the data count is not a multiple of _columnMax.
    /// </summary>
    private Dictionary<int, List<T>> _dictToShowingItem = new Dictionary<int, List<T>>();//当前正在使用的Item
    /// <summary>
    /// Pool of hidden items, reused from index 0; during scrolling the factory runs only when this
    /// list is empty.
    /// </summary>
    private List<T> _tempItemList = new List<T>();//实例化但还没使用的Item
    private List<M> _rankInfoDataList = new List<M>();//数据
    /// <summary>
    /// Row index from the previous scroll callback; it decides the recycle direction, and 0 matches
    /// the start offset.
    /// </summary>
    private int lastIndex = 0;//上一个滚动位置
    public int _columnMax = 1;//列数
    /// <summary>
    /// When false, GetPositionByIndex mirrors the column order in even rows, giving a snake layout.
    /// </summary>
    private bool _sortType = true;//行排序

    /// <summary>
    /// dataList is kept by reference, and the row count is fixed when InitScrollRect runs.
    /// </summary>
    public UGUIEndlessScrollReverseV(ScrollRect scrollRect, float viewLength ,int columnCount , Vector2 standSize ,RectOffset padding ,List<M> dataList,bool isEndless,Func<M, T> func, bool sortType = true)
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

    #region 公共接口处理 
    /// <summary>
    /// 初始化部分
    /// </summary>
    public void InitScrollRect(bool isEndless)
    {
        // Example: 10 items with _columnMax 3 give ceil(10/3) = 4 rows, and a 1000 view over
        // 120-high cells shows ceil(8.33) = 9 rows. The content height is rows times cell height
        // plus one extra bottom padding; an empty list gives 0 rows.
        Debug.Log("_levelInfoDataList = " + _rankInfoDataList.Count);
        //计算出容器的所有行数
        _itemAllRowCount = Mathf.CeilToInt((float)_rankInfoDataList.Count / _columnMax);

        // Padding is added to the item size, so a 650x100 item with 10 above and below takes
        // 650x120.
        _itemSize = _standSize;
        _itemSize.x += _itemPadding.left + _itemPadding.right;
        _itemSize.y += _itemPadding.top + _itemPadding.bottom;
        //计算出容器的显示行数
        _showRowCount = Mathf.CeilToInt(_viewLength  / _itemSize.y);
        //设置容器的大小 
        _content.sizeDelta = new Vector2(_content.sizeDelta.x, _itemSize.y * _itemAllRowCount + _itemPadding.bottom);

        // The content is never shorter than the ScrollRect; item positions read this final height,
        // so sizing must come before placement.
        RectTransform rect = _scrollRect.GetComponent<RectTransform>();
        if (_content.sizeDelta.y < rect.rect.size.y)
        {
            _content.sizeDelta = new Vector2(_content.sizeDelta.x , rect.rect.size.y);
            Debug.LogWarning("内容太少了");
        }
        //默认定位到最下面
        _content.anchoredPosition = new Vector2(0, _content.sizeDelta.y - _viewLength );

        // Only min(_itemAllRowCount, _showRowCount + 2 * _hideRowCount) rows are built, e.g. 9 + 2
        // = 11; the rest appear by recycling.
        if (isEndless)
        {
            //计算出需要实例化的数量
            int endRowCount = _itemAllRowCount > _showRowCount + _hideRowCount * 2 ? _showRowCount + _hideRowCount * 2 : _itemAllRowCount;
            //实例化需要的Item 
            for (int i = 1; i <= endRowCount; i++)
            {
                //超出范围的 不添加
                if (i > _itemAllRowCount)
                {
                    return;
                }
                if (!_dictToShowingItem.ContainsKey(i))
                {
                    List<T> lineContain = new List<T>();
                    for (int j = 0; j < _columnMax; j++)
                    {
                        // The item for row i, column j is data[(i - 1) * _columnMax + j];
                        // GetPositionByIndex takes the column first, so j is passed before i.
                        if (_rankInfoDataList.Count > (i - 1) * _columnMax + j)
                        {
                            T node = _createItemFunc.Invoke(_rankInfoDataList[(i - 1) * _columnMax + j]);
                            node.recttransform.anchoredPosition = GetPositionByIndex(j , i);
                            lineContain.Add(node);
                        }
                    }
                    _dictToShowingItem.Add(i, lineContain);
                }
                else
                {
                    Debug.LogError(i + "已经存在！");
                }
            }
            //只有在物体数量大于最大显示数量时会无线循环
            if (_itemAllRowCount > _showRowCount + _hideRowCount * 2)
            {
                // The listener is needed only when there are more rows than were built.
                _scrollRect.onValueChanged.AddListener(OnScrollRectValueChange);
            }
            else
            {
                Debug.Log(typeof(T).ToString() + "的_itemAllRowCount 的总数量少于预计数量，不启用无限循环");
            }
        }
        else
        {
            //实例化需要的Item 
            for (int i = 1; i <= _itemAllRowCount; i++)
            {
                // Non-endless mode builds every row and never listens for scrolling.
                if (!_dictToShowingItem.ContainsKey(i))
                {
                    List<T> lineContain = new List<T>();
                    for (int j = 0; j < _columnMax; j++)
                    {
                        if (_rankInfoDataList.Count > (i - 1) * _columnMax + j)
                        {
                            T node = _createItemFunc.Invoke(_rankInfoDataList[(i - 1) * _columnMax + j]);
                            node.recttransform.anchoredPosition = GetPositionByIndex(j, i);
                            lineContain.Add(node);
                        }
                    }
                    _dictToShowingItem.Add(i, lineContain);
                }
                else
                {
                    Debug.LogError(i + "已经存在！");
                }
            }
        }
        // The first scroll callback compares against 0, the index of the start offset.
        lastIndex = 0;
    }

    /// <summary>
    /// 根据 行列索引 获取 位置 排布
    /// </summary>
    private Vector2 GetPositionByIndex(int columnIndex, int rowIndex)
    {
        // Columns are centred on 0: with _columnMax 3 and 650-wide cells they sit at -650, 0 and
        // 650. Row 1 is at y = -content height, and each later row is one cell height higher.
        if (_sortType) //正序排序   先从左到右  再从上到下
        {
            return new Vector2((columnIndex - (_columnMax - 1) * 1.0f / 2) * _itemSize.x, (rowIndex - 1) * _itemSize.y - _content.rect.size.y);
        }
        else
        {
            // Even rows negate the column offset, so column 0 sits at +650 in row 2 but at -650 in
            // row 1.
            if (rowIndex % 2 == 0)
            {
                return new Vector2((-columnIndex + (_columnMax - 1) * 1.0f / 2) * _itemSize.x, (rowIndex - 1) * _itemSize.y - _content.rect.size.y);
            }
            else
            {
                return new Vector2((columnIndex - (_columnMax - 1) * 1.0f / 2) * _itemSize.x, (rowIndex - 1) * _itemSize.y - _content.rect.size.y);
            }
        }
    }

    /// <summary>
    /// 滚动监听
    /// </summary>
    private void OnScrollRectValueChange(Vector2 vect)
    {
        //  在最大边界 最小边界就不监听
        if(_content.anchoredPosition.y < 0 || _content.anchoredPosition.y > _content.sizeDelta.y - _viewRect.sizeDelta.y)
        {
            // Offsets outside [0, content height - viewport height] end here. Otherwise the index
            // counts cell heights moved from the start: with height 2000, view 1000, 100-high
            // cells and y = 700, ceil(300 / 100) = 3, while the start y = 1000 gives 0.
            return;
        }
        //更新当前索引
        int index = Mathf.CeilToInt((_content.rect.size.y - _content.anchoredPosition.y - _viewLength) / _itemSize.y);
        //根据当前索引 刷新展示item
        OnItemListChange(index);
        //慢慢停下
        if (Mathf.Abs(_scrollRect.velocity.y) < 5)
        {
            // Under 5 units per second the vertical velocity is zeroed, ending inertia at once.
            Debug.Log("停止滚动");
            _scrollRect.velocity = Vector2.zero;
        }
    }

    /// <summary>
    /// 根据当前索引 刷新展示item
    /// </summary>
    private void OnItemListChange(int index)
    {
        // No work until the index crosses a row boundary.
        if (lastIndex == index)
        {
            return;
        }
        // Keep window: with hide 1, show 9 and index 4, lastHide is 2 and toShow is 14; rows keyed
        // below 2 or above 14 are released, depending on the direction.
        int lastHide = index - _hideRowCount - 1;
        int toShow = index + _hideRowCount + _showRowCount;
        // Moving forward pools rows keyed below lastHide and fills upward from lastHide; moving
        // back pools rows above toShow and fills downward from toShow.
        if (lastIndex < index)
        {
            //隐藏Item 并且替换数据
            for (int i = 0; i < lastHide; i++)
            {
                if (_dictToShowingItem.ContainsKey(i))
                {
                    List<T> nodes = null;
                    _dictToShowingItem.TryGetValue(i, out nodes);
                    _dictToShowingItem.Remove(i);
                    for (int j = 0; j < nodes.Count; j++)
                    {
                        // Hidden items are kept for reuse rather than destroyed.
                        nodes[j].HideCompSelf();
                        _tempItemList.Add(nodes[j]);
                    }
                }
                else
                {
                }
            }
            for (int i = lastHide; i < toShow; i++)
            {
                //超出范围的 不添加
                if (i <= 0 || i > _itemAllRowCount)
                {
                    return;
                }
                if (!_dictToShowingItem.ContainsKey(i))
                {
                    List<T> lineContain = new List<T>();
                    for (int j = 0; j < _columnMax; j++)
                    {
                        if (_rankInfoDataList.Count > (i - 1) * _columnMax + j)
                        {
                            // If the pool has run dry, a fresh item is created and then handled
                            // exactly like a pooled one.
                            if (_tempItemList.Count == 0)
                            {
                                T node = _createItemFunc.Invoke(_rankInfoDataList[(i - 1) * _columnMax + j]);
                                _tempItemList.Add(node);
                            }
                            // The front pooled item is moved to the cell for row i, column j and
                            // rebound to its data before it leaves the pool.
                            T newNode = _tempItemList[0];
                            newNode.recttransform.anchoredPosition = GetPositionByIndex(j, i);
                            //刷新数据
                            newNode.RefleshCompMessage(_rankInfoDataList[(i - 1) * _columnMax + j]);
                            lineContain.Add(newNode);
                            _tempItemList.RemoveAt(0);
                        }
                    }
                    _dictToShowingItem.Add(i, lineContain);
                }
            }
        }
        else
        {
            // Rows are scanned from the last one down to just above toShow; missing keys are
            // skipped.
            for (int i = _itemAllRowCount; i > toShow; i--)
            {
                if (_dictToShowingItem.ContainsKey(i))
                {
                    List<T> nodes = null;
                    _dictToShowingItem.TryGetValue(i, out nodes);
                    _dictToShowingItem.Remove(i);
                    for (int j = 0; j < nodes.Count; j++)
                    {
                        nodes[j].HideCompSelf();
                        _tempItemList.Add(nodes[j]);
                    }
                }
                else
                {
                }
            }
            for (int i = toShow; i >= lastHide; i--)
            {
                //超出范围的 不添加
                if (i <= 0 || i > _itemAllRowCount)
                {
                    // Row numbers outside 1.._itemAllRowCount are skipped so the lower valid rows
                    // are still filled.
                    continue;
                }
                if (!_dictToShowingItem.ContainsKey(i))
                {
                    List<T> lineContain = new List<T>();
                    for (int j = 0; j < _columnMax; j++)
                    {
                        if (_rankInfoDataList.Count > (i - 1) * _columnMax + j)
                        {
                            if (_tempItemList.Count == 0)
                            {
                                Debug.Log("实例化的Item不够用了！！");
                                T node = _createItemFunc.Invoke(_rankInfoDataList[(i - 1) * _columnMax + j]);
                                _tempItemList.Add(node);
                            }
                            T newNode = _tempItemList[0];
                            newNode.recttransform.anchoredPosition = GetPositionByIndex(j, i);
                            //刷新数据
                            newNode.RefleshCompMessage(_rankInfoDataList[(i - 1) * _columnMax + j]);
                            lineContain.Add(newNode);
                            _tempItemList.RemoveAt(0);
                        }
                    }
                    _dictToShowingItem.Add(i, lineContain);
                }
            }
        }
        // Remembered to choose the direction on the next call.
        lastIndex = index;
    }

    /// <summary>
    /// 重置到最初
    /// </summary>
    public void ResetItemPostion()
    {
        // Stops inertia, then returns to the same offset InitScrollRect sets.
        _scrollRect.velocity = Vector2.zero;
        _content.anchoredPosition = new Vector2(0, _content.sizeDelta.y - _viewLength);
    }

    /// <summary>
    /// 直接定位到第几个Item 位置
    /// </summary>
    public void GoToItemPosition(int index)
    {
        // index is treated as 1-based here: index 10 with _columnMax 3 gives row 3, and with
        // _showRowCount 9 the window is refreshed around row 3 + 4 = 7.
        int row = (index - 1) / _columnMax;
        //中间数值 //不需要查看行 // 类似立即刷新一下
        int middleRow = Mathf.FloorToInt(_showRowCount / 2);
        // Velocity is cleared before the offset is set, and OnItemListChange runs directly so the
        // target rows are filled without waiting for a scroll callback.
        _scrollRect.velocity = Vector2.zero;
        _content.anchoredPosition = new Vector2(0, _content.rect.size.y - (row + _showRowCount) * _itemSize.y + _itemPadding.bottom); ;
        OnItemListChange(row + middleRow);
    }

    /// <summary>
    /// 刷新当前显示的Item ，如果处在滚轴转动中会出状况
    /// </summary>
    public void RefleshAllShowingItemsState()
    {
        // Only rows in _dictToShowingItem are refreshed; pooled items are rebound when reused.
        foreach (var nodes in _dictToShowingItem.Values)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                nodes[i].RefleshMessageSelf();
            }
        }
    }

    /// <summary>
    /// 获取当前展示的 Item  但不活跃（销毁）
    /// </summary>
    public bool TryToGetScrollItemByIndex(int row ,int column, out T result)
    {
        // row is the 1-based key in _dictToShowingItem and column is the 0-based position in that
        // row; the lookup fails for recycled rows or a short last row.
        result = null;//被获取的Item

        List<T> lineNodes = null;//行容器
        if (_dictToShowingItem.TryGetValue(row, out lineNodes))
        {
            if (lineNodes.Count > column)
            {
                result = lineNodes[column]; //获取某列的节点
                if (result != null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 移除滚动监听修改
    /// </summary>
    public void RemoveEndlessControll()
    {
        // Removing a listener that was never added has no effect, so this also works for
        // non-endless lists; every item is then destroyed.
        _scrollRect.onValueChanged.RemoveListener(OnScrollRectValueChange);
        DoDestroyAllItemEntity();
    }

    /// <summary>
    /// 删除所有子物体
    /// </summary>
    private void DoDestroyAllItemEntity()
    {
        // Walks the active rows and then the pool, skipping nulls and items already flagged
        // isDestroyed, and leaves both collections empty.
        foreach (var nodes in _dictToShowingItem.Values)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i] != null)
                {
                    if (!nodes[i].isDestroyed)
                    {
                        nodes[i].DoDestroy();
                    }
                }
            }
        }
        _dictToShowingItem.Clear();
        for (int i = 0; i < _tempItemList.Count; i++)
        {
            if (_tempItemList[i] != null)
            {
                if (!_tempItemList[i].isDestroyed)
                {
                    _tempItemList[i].DoDestroy();
                }
            }
        }
        _tempItemList.Clear();
    }
    #endregion
}
