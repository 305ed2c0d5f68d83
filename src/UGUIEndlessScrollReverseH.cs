/*
 * Builds a horizontal grid list inside a ScrollRect, where each column holds up to _rowMax items
 * and columns are placed from the content's far end back toward its start. The constructor sets up
 * the ScrollRect and calls InitScrollRect, which sizes the content and creates item components
 * through the supplied factory. In endless mode only a window of columns is created.
 * OnScrollRectValueChange turns the content offset into a column index, and OnItemListChange hides
 * columns that leave the window into the _tempItemList pool and rebinds pooled items to columns
 * that enter it. _dictToShowingItem, _tempItemList and lastIndex carry that state between calls,
 * and RemoveEndlessControll destroys it all.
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
public class UGUIEndlessScrollReverseH<T, M> : IEndlessScroll where T : VPoolUIComponent, IEndlessScrollComp<M>
{
    private ScrollRect _scrollRect;
    private RectTransform _content;
    private RectTransform _viewRect;
    private Func<M, T> _createItemFunc;
    /// <summary>
    /// Size of one item without padding; InitScrollRect adds the padding to this to get _itemSize,
    /// the step between neighbouring cells.
    /// </summary>
    private Vector2 _standSize = new Vector2(650, 100);//排行单元的标准长宽 
    /// <summary>
    /// Visible width along the scroll direction; it sets how many columns count as shown and where
    /// the content starts.
    /// </summary>
    private float _viewLength = 1280;//展示区域的宽高 
    public int _itemAllColumnCount = 0;//所有的列数
    private int _showColumnCount = 0;//展示需要列数
    /// <summary>
    /// Spare columns kept on each side of the visible window: endless mode pre-creates
    /// _showColumnCount + 2 * _hideColumnCount columns, and OnItemListChange widens its keep range
    /// by this amount at both ends.
    /// </summary>
    public int _hideColumnCount = 1;//额外备用的（除展示需要行数）行数 预备替换需要的
    private Vector2 _itemSize;
    public RectOffset _itemPadding = new RectOffset(10, 10, 10, 10);//子物体的内部间隔
    /// <summary>
    /// Keyed by 1-based column number; each list holds that column's items in row order, and the
    /// last column holds fewer than _rowMax when the data count is not a multiple of it.
    /// </summary>
    private Dictionary<int, List<T>> _dictToShowingItem = new Dictionary<int, List<T>>();//当前正在使用的Item
    /// <summary>
    /// Pool of hidden items: recycled items are appended and reused from index 0, so during
    /// scrolling the factory runs only when this list is empty.
    /// </summary>
    private List<T> _tempItemList = new List<T>();//实例化但还没使用的Item
    private List<M> _rankInfoDataList = new List<M>();//数据
    /// <summary>
    /// Column index from the previous scroll callback; comparing it with the new index picks the
    /// recycle direction, and 0 matches the start offset.
    /// </summary>
    private int lastIndex = 0;//上一个滚动位置
    private bool _sortType = true;//行排序
    private int _rowMax = 1;//行数
    
    

    /// <summary>
    /// Anchors the content to the left edge, stretched over the full height, and allows horizontal
    /// scrolling only before the list is built; dataList is kept by reference and the column count
    /// is fixed when InitScrollRect runs.
    /// </summary>
    public UGUIEndlessScrollReverseH(ScrollRect scrollRect, float viewLength, int rowCount, Vector2 standSize, RectOffset padding, List<M> dataList, bool isEndless, Func<M, T> func, bool sortType = true)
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

    #region 公共接口处理 
    /// <summary>
    /// 初始化部分
    /// </summary>
    public void InitScrollRect(bool isEndless)
    {


        // Padding is folded into the cell size, so a 650x100 item with 10 on every side takes
        // 670x120.
        _itemSize = _standSize;
        _itemSize.x += _itemPadding.left + _itemPadding.right;
        _itemSize.y += _itemPadding.top + _itemPadding.bottom;
        // Example: 25 items with _rowMax 3 give ceil(25/3) = 9 columns, and a 1280 view over
        // 670-wide cells shows ceil(1.91) = 2 columns; an empty list gives 0 columns.
        Debug.LogWarning("_levelInfoDataList = " + _rankInfoDataList.Count);
        //计算出容器的所有列数
        _itemAllColumnCount = Mathf.CeilToInt((float)_rankInfoDataList.Count / _rowMax);
        //计算出容器的显示列数
        _showColumnCount = Mathf.CeilToInt(_viewLength / _itemSize.x);
        //设置容器的大小 
        _content.sizeDelta = new Vector2(_itemSize.x * _itemAllColumnCount, _content.sizeDelta.y);

        // The content is never narrower than the ScrollRect, so a short list still spans the
        // viewport; GetPositionByIndex reads this final width, which is why sizing comes before
        // any item is placed.
        RectTransform rect = _scrollRect.GetComponent<RectTransform>();
        if (_content.sizeDelta.x < rect.rect.size.x)
        {
            _content.sizeDelta = new Vector2(rect.rect.size.x, _content.sizeDelta.y);
            Debug.LogWarning("内容太少了");
        }
        //默认定位到最左边
        _content.anchoredPosition = new Vector2(-_content.sizeDelta.x + _viewLength, 0);

        // Endless mode builds min(_itemAllColumnCount, _showColumnCount + 2 * _hideColumnCount)
        // columns, e.g. 2 + 2 * 1 = 4 of 9; the others appear by recycling while scrolling.
        if (isEndless)
        {
            //计算出需要实例化的数量
            int endColumnCount = _itemAllColumnCount > _showColumnCount + _hideColumnCount * 2 ? _showColumnCount + _hideColumnCount * 2 : _itemAllColumnCount;
            //实例化需要的Item 
            for (int i = 1; i <= endColumnCount; i++)
            {
                //超出范围的 不添加
                if (i > _itemAllColumnCount)
                {
                    return;
                }
                if (!_dictToShowingItem.ContainsKey(i))
                {
                    List<T> lineContain = new List<T>();
                    for (int j = 0; j < _rowMax; j++)
                    {
                        // The item for column i, row j is data[(i - 1) * _rowMax + j], so with
                        // _rowMax 3, column 2 row 1 reads item 4; the count check leaves the last
                        // column short instead of reading past the list.
                        if (_rankInfoDataList.Count > (i - 1) * _rowMax + j)
                        {
                            T node = _createItemFunc.Invoke(_rankInfoDataList[(i - 1) * _rowMax + j]);
                            node.recttransform.anchoredPosition = GetPositionByIndex(i, j);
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
            if (_itemAllColumnCount > _showColumnCount + _hideColumnCount * 2)
            {
                // Recycling is only wired up when there are more columns than were created;
                // otherwise every column already exists.
                _scrollRect.onValueChanged.AddListener(OnScrollRectValueChange);
            }
            else
            {
                Debug.Log("_itemAllColumnCount 的总数量少于预计数量，不启用无限循环");
            }
        }
        else
        {
            //实例化需要的Item 
            for (int i = 1; i <= _itemAllColumnCount; i++)
            {
                // Non-endless mode creates every column up front and never registers the scroll
                // listener, so nothing is recycled.
                if (!_dictToShowingItem.ContainsKey(i))
                {
                    List<T> lineContain = new List<T>();
                    for (int j = 0; j < _rowMax; j++)
                    {
                        if (_rankInfoDataList.Count > (i - 1) * _rowMax + j)
                        {
                            T node = _createItemFunc.Invoke(_rankInfoDataList[(i - 1) * _rowMax + j]);
                            node.recttransform.anchoredPosition = GetPositionByIndex(i, j);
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
        // The first scroll callback is compared against 0, the index of the start offset.
        lastIndex = 0;
    }

    /// <summary>
    ///  根据 行列索引 获取 位置 排布
    /// </summary>
    /// <param name="columnIndex">列索引</param>
    /// <param name="rowIndex">行索引</param>
    private Vector2 GetPositionByIndex(int columnIndex, int rowIndex)
    {
        // Column 1 lands at the content width and each later column one cell width further left:
        // with a 1340-wide content and 670-wide cells, column 2 sits at 670.
        if (_sortType)  //正序排序   先从上到下  再从左到右
        {
            // Columns step by the cell width and start at the content width; rows
            // are centred vertically around 0.
            return new Vector2(-(columnIndex - 1) * _itemSize.x + _content.rect.size.x, (rowIndex - (_rowMax - 1) * 1.0f / 2) * _itemSize.y);
        }
        else                //逆序排序    先从上到下  再从右到左
        {
            // Even columns flip the row order: with _rowMax 3 and 120-high cells, row 0 is at +120
            // in column 2 but at -120 in column 1, giving a snake order.
            if (columnIndex % 2 == 0)
            {
                return new Vector2(-(columnIndex - 1) * _itemSize.x + _content.rect.size.x, (-rowIndex + (_rowMax - 1) * 1.0f / 2) * _itemSize.y);
            }
            else
            {
                return new Vector2(-(columnIndex - 1) * _itemSize.x + _content.rect.size.x, (rowIndex - (_rowMax - 1) * 1.0f / 2) * _itemSize.y);
            }
        }



    }

    /// <summary>
    /// 滚动监听
    /// </summary>
    private void OnScrollRectValueChange(Vector2 vect)
    {
        //  在最大边界 最小边界就不监听
        if (_content.anchoredPosition.x > 0 || _content.anchoredPosition.x < -(_content.sizeDelta.x - _viewRect.sizeDelta.x))
        {
            // Offsets outside [-(content width - viewport width), 0] are ignored. Otherwise the
            // index counts cell widths moved from the start: with a 3000-wide content, a 1280 view
            // and 200-wide cells, x = -1320 gives ceil(|3000 - 1320 - 1280| / 200) = 2, and the
            // start x = -1720 gives 0.
            Debug.Log("超出范围了，不变化！");
            return;
        }


        //更新当前索引
        int index = Mathf.CeilToInt(Mathf.Abs((_content.rect.size.x + _content.anchoredPosition.x - _viewLength) / _itemSize.x));
        //根据当前索引 刷新展示item
        OnItemListChange(index);
        //慢慢停下
        if (Mathf.Abs(_scrollRect.velocity.x) < 5)
        {
            // Below 5 units per second the velocity is zeroed, so inertia stops here instead of
            // fading out.
            Debug.Log("停止滚动");
            _scrollRect.velocity = Vector2.zero;
        }
    }

    /// <summary>
    /// 根据当前索引 刷新展示item
    /// </summary>
    private void OnItemListChange(int index)
    {
        // Callbacks with an unchanged index do nothing, so items move only when a column boundary
        // is crossed.
        if (lastIndex == index)
        {
            return;
        }
        // Keep window: with hide 1, show 7 and index 5, lastHide is 3 and toShow is 13; columns
        // keyed below 3 or above 13 are released, depending on the direction.
        int lastHide = index - _hideColumnCount - 1;
        int toShow = index + _hideColumnCount + _showColumnCount;
        // Moving forward, columns keyed below lastHide are pooled, then missing columns from
        // lastHide upward are filled; moving back, columns above toShow are pooled and missing
        // ones are filled from toShow downward.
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
                        // Hidden items stay alive and wait at the back of the pool for reuse.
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
                if (i <= 0 || i > _itemAllColumnCount)
                {
                    return;
                }
                if (!_dictToShowingItem.ContainsKey(i))
                {
                    List<T> lineContain = new List<T>();
                    for (int j = 0; j < _rowMax; j++)
                    {
                        if (_rankInfoDataList.Count > (i - 1) * _rowMax + j)
                        {
                            // An empty pool means the window needs more items than exist, so a new
                            // one is created and then bound like any pooled item.
                            if (_tempItemList.Count == 0)
                            {
                                T node = _createItemFunc.Invoke(_rankInfoDataList[(i - 1) * _rowMax + j]);
                                _tempItemList.Add(node);
                            }

                            // The front pooled item is moved to the cell for column i, row j and
                            // bound to that data before it leaves the pool.
                            T newNode = _tempItemList[0];
                            newNode.recttransform.anchoredPosition = GetPositionByIndex(i, j);
                            //刷新数据
                            newNode.RefleshCompMessage(_rankInfoDataList[(i - 1) * _rowMax + j]);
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
            // Columns are walked from the last one down to just above toShow; keys that are not
            // present are skipped.
            for (int i = _itemAllColumnCount; i > toShow; i--)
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
                if (i <= 0 || i > _itemAllColumnCount)
                {
                    // Numbers outside 1.._itemAllColumnCount are skipped so the downward fill
                    // still reaches the valid columns below.
                    continue;
                }
                if (!_dictToShowingItem.ContainsKey(i))
                {
                    List<T> lineContain = new List<T>();
                    for (int j = 0; j < _rowMax; j++)
                    {
                        if (_rankInfoDataList.Count > (i - 1) * _rowMax + j)
                        {
                            if (_tempItemList.Count == 0)
                            {
                                Debug.Log("实例化的Item不够用了！！");
                                T node = _createItemFunc.Invoke(_rankInfoDataList[(i - 1) * _rowMax + j]);
                                _tempItemList.Add(node);
                            }

                            T newNode = _tempItemList[0];
                            newNode.recttransform.anchoredPosition = GetPositionByIndex(i, j);
                            //刷新数据
                            newNode.RefleshCompMessage(_rankInfoDataList[(i - 1) * _rowMax + j]);
                            lineContain.Add(newNode);
                            _tempItemList.RemoveAt(0);
                        }
                    }
                    _dictToShowingItem.Add(i, lineContain);
                }
            }
        }
        // Stored so the next call can tell which way the content moved.
        lastIndex = index;
    }

    /// <summary>
    /// 重置到最初
    /// </summary>
    public void ResetItemPostion()
    {
       
        // Velocity is cleared so inertia does not carry the content away from the start offset,
        // which is the same offset InitScrollRect sets.
        _scrollRect.velocity = Vector2.zero;
        _content.anchoredPosition = new Vector2(-_content.sizeDelta.x + _viewLength, 0);
    }

    /// <summary>
    /// 直接定位到第几个Item 位置
    /// </summary>
    public void GoToItemPosition(int index)
    {
        // E.g. index 9 with _rowMax 2 gives column 4, and with _showColumnCount 7 the window is
        // refreshed around column 4 + 3 = 7.
        int column = index / _rowMax;
        //中间数值 //不需要查看行 // 类似立即刷新一下
        int middleColumn = Mathf.FloorToInt(_showColumnCount / 2);
        // The offset uses the cell width per column, the same step GetPositionByIndex uses.
        _content.anchoredPosition = new Vector2(-_content.rect.size.x + (column + _showColumnCount) * _itemSize.x - _itemPadding.right, 0);
        // OnItemListChange is called directly so items are in place at the new offset without
        // waiting for a scroll callback.
        _scrollRect.velocity = Vector2.zero;
        OnItemListChange(column + middleColumn);
    }

    /// <summary>
    /// 刷新当前显示的Item ，如果处在滚轴转动中会出状况
    /// </summary>
    public void RefleshAllShowingItemsState()
    {
        // Only items bound to columns are refreshed; pooled items get fresh data when they are
        // reused.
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
    public bool TryToGetScrollItemByIndex(int column, int row ,out T result)
    {
        // column is the 1-based key in _dictToShowingItem and row is the 0-based position in that
        // column; the lookup fails if the column was recycled or holds fewer items.
        result = null;//被获取的Item

        List<T> lineNodes = null;//列容器
        if (_dictToShowingItem.TryGetValue(column, out lineNodes))
        {
            if (lineNodes.Count > row)
            {
                result = lineNodes[row]; //获取某行
                if (result != null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void RemoveEndlessControll()
    {
        // Removing a listener that was never added has no effect, so this also works when
        // recycling was not enabled.
        _scrollRect.onValueChanged.RemoveListener(OnScrollRectValueChange);
        DoDestroyAllItemEntity();
    }


    /// <summary>
    /// 删除所有子物体
    /// </summary>
    private void DoDestroyAllItemEntity()
    {
        // Active columns and the pool are both walked; null entries and items flagged isDestroyed
        // are skipped, and both collections end up empty.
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
