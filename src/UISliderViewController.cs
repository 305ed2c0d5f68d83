/// <summary>
/// Runs an endless horizontal pager that shows a wrapping list of pages with three recycled items
/// kept in left, center, right order. Drag events move the scroll content. When the content passes
/// half an item width, or a short flick ends, the outer item is moved to the other side and
/// refilled with the next page's data from the key list and message map. The public step and jump
/// methods instead rebuild all three items around PreItemIndex. After a drag or page call,
/// DoLateUpdate eases the content to the center slot, and raycasts stay blocked until it is near.
/// </summary>
public class UISliderViewController<T,M> where T: Dalmevia.VUIComponent, ISliderScrollComp<M> 
{
    //滑动动态改变的Item数量
    private const int _itemShowCount = 3;
    //ContentBound
    private UnityEngine.Vector2 _ItemBound;
    //base position Y
    private float _basePositionY;
    //Item 的移动Vector
    private readonly UnityEngine.Vector2[] _itemsVector2 = new UnityEngine.Vector2[_itemShowCount];
    //开始点击时的位置
    private UnityEngine.Vector2 _beginDragPosition = UnityEngine.Vector2.zero;
    //上一次拖拽时的位置
    private UnityEngine.Vector2 _lastDragPosition = UnityEngine.Vector2.zero;
   //当前拖拽时的位置
    private UnityEngine.Vector2 _currentDragPosition = UnityEngine.Vector2.zero;
    //移动segment item
    System.Collections.Generic.List<T> _itemList;
    
    /// <summary>
    /// Raised after each page change from drags, flicks, steps and jumps, with the new 0-based
    /// PreItemIndex.
    /// </summary>
    public System.Action<int> onPageChange;
    
    /// <summary>
    /// Index into _key2Dict of the page in the center item; the side items show the pages just
    /// below and above it, wrapping at both ends.
    /// </summary>
    private int _preItemIndex = 0;
    public int PreItemIndex
    {
        get
        {
            return _preItemIndex;
        }

        // Wraps instead of clamping: any negative value becomes the last index and any value at or
        // past the count becomes 0, so with 5 keys, -1 becomes 4 and 5 becomes 0.
        set
        {
            if (value < 0)
            {
                _preItemIndex = _key2Dict.Count - 1;
            }
            else if (value >= _key2Dict.Count)
            {
                _preItemIndex = 0; 
            }
            else
            {
                _preItemIndex = value;
            }
        }
    }
    
    /// <summary>
    /// 0 点击坐标
    /// 1 向左滑动
    /// 2 向右滑动
    /// </summary>
    private enum MoveDirection
    {
        None,
        /// <summary>
        /// Left tags a positive horizontal drag delta (pointer moving right) and Right a negative
        /// one.
        /// </summary>
        Left,
        Right
    }
    

    //slider的总根节点
    private UnityEngine.GameObject _sliderGameObj;
    //管理slider的mask
    private UnityEngine.CanvasGroup _canvasGroup;
    //滚动ContentRT
    public UnityEngine.RectTransform _ScrollRectTransform;
    //是否在拖动
    private bool _isDraging = false;
    //每次点击只会循环移动一次
    private bool _isHasMoveState = false;
    //当前滑动项
    private int _sliderIndex = 0;
    //目的点
    private UnityEngine.Vector2 _aimPosition;
    //速度
    private float _speed;
    //字典索引对应图片
    private System.Collections.Generic.Dictionary<int, M> _messageDict;
    //key值对应
    private System.Collections.Generic.List<int> _key2Dict;

    public int messageKey = 0;
    
    /// <summary>
    /// dragging : Horizontal resizing
    /// </summary>
    /// <param name="sliderGameObj"></param>
    /// <param name="key2Dict"></param>
    /// <param name="messageDict"></param>
    /// <param name="ItemBound"></param>
    /// <param name="itemList"></param>
    /// <param name="ScrollRectTransform"></param>
    /// <param name="basePositionY"></param>
    public UISliderViewController(UnityEngine.GameObject sliderGameObj,System.Collections.Generic.List<int> key2Dict, System.Collections.Generic.Dictionary<int,M> messageDict, UnityEngine.Vector2 ItemBound, System.Collections.Generic.List<T> itemList, UnityEngine.RectTransform ScrollRectTransform,float basePositionY)
    {
        // The slider object needs a CanvasGroup, and itemList must hold three items in
        // left-to-right order. Every key in key2Dict must exist in messageDict, because refreshes
        // index the dictionary directly.
        _sliderGameObj = sliderGameObj;
        MDragEventTriggerListener.Get(_sliderGameObj).onBeginDrag += OnBeginDrag;
        MDragEventTriggerListener.Get(_sliderGameObj).onDrag += OnDrag;
        MDragEventTriggerListener.Get(_sliderGameObj).onEndDrag += OnEndDrag;
        _preItemIndex = 0;
        _sliderIndex = 0;
        _basePositionY = basePositionY;
        _canvasGroup = sliderGameObj.GetComponent<UnityEngine.CanvasGroup>();
        _ItemBound = ItemBound;
        _itemList = itemList;
        _ScrollRectTransform = ScrollRectTransform;
        // _speed starts at 0, so DoLateUpdate leaves the content where it is until a drag ends or
        // a page method runs.
        _aimPosition = _ScrollRectTransform.anchoredPosition;
        _key2Dict = key2Dict;
        _messageDict = messageDict;
        //当前的item 限制为3个
        for (int i = 0; i < _itemShowCount; i++)
        {
            // Slots hold the content x that centers each item: with width W they start at -W, 0
            // and W, and slot 1 is the target the content settles on.
            _itemsVector2[i] = new UnityEngine.Vector2(ItemBound.x * (i - 1), _basePositionY);
        }
    }
    //开始拖拽
    private void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Only drags whose pointerDrag is the slider object itself are handled.
        if (_sliderGameObj.GetInstanceID() == eventData.pointerDrag.GetInstanceID())
        {
            _lastDragPosition = eventData.position;
            _beginDragPosition = _lastDragPosition;
            _isDraging = true;
            // Unscaled time keeps the flick check in OnEndDrag working at any time scale.
            _beginTime = UnityEngine.Time.unscaledTime;
        }
    }
    
    void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (_sliderGameObj.GetInstanceID() == eventData.pointerDrag.GetInstanceID())
        {
            _currentDragPosition = eventData.position;
            
            UnityEngine.Vector2 offset = new UnityEngine.Vector2((_currentDragPosition - _lastDragPosition).x, 0f);
            _ScrollRectTransform.anchoredPosition += offset;
            _lastDragPosition = _currentDragPosition;
            MoveDirection md = MoveDirection.None;
            if (offset.x > 0)
            {
                md = MoveDirection.Left;
            }
            else if (offset.x < 0)
            {
                md = MoveDirection.Right;
            }
            // Checked on every drag step, so a long drag can recycle several items, one each time
            // the content passes half a width beyond the current center.
            CheckItemVector(md);
        }
    }
    
    private float _beginTime = 0f;
    //结束拖拽
    void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (_sliderGameObj.GetInstanceID() == eventData.pointerDrag.GetInstanceID())
        {
            UnityEngine.Debug.Log("dragging = " + eventData.dragging);
            // A flick counts only if no recycle already happened during this drag.
            if (!_isHasMoveState)
            {
                //这里简单判断 点击偏移坐标 大于20
                float time = UnityEngine.Time.unscaledTime - _beginTime;
                // Longer drags never page by flick; they page only by crossing half a width in
                // OnDrag.
                if (time < 0.2f)
                {
                    // A flick below -20 pixels pages left and one above +20 pages right; almost no
                    // movement turns no page.
                    if ((_currentDragPosition - _beginDragPosition).x < -20)
                    {
                        MoveItemVectorLeft();
                        _isHasMoveState = true;
                    }
                    else if ((_currentDragPosition - _beginDragPosition).x > 20)
                    {
                        MoveItemVectorRight();
                        _isHasMoveState = true;
                    }
                }
            }
            //还原
            _aimPosition =  _itemsVector2[1];
            _lastDragPosition = UnityEngine.Vector2.zero;
            _currentDragPosition = UnityEngine.Vector2.zero;
            // A nonzero speed makes DoLateUpdate ease the content to the center slot, whether or
            // not a page was turned.
            _speed = 100f;
            _isDraging = false;
            //存在移动那么在移动的时候游戏无法接受任何指令
            if (_isHasMoveState)
            {
                // While blocked, the slider receives no raycasts and the step methods return false
                // until DoLateUpdate brings the content within 5 units of its target.
                _canvasGroup.blocksRaycasts = false;
            }
            _isHasMoveState = false;
        }
    }

    private void CheckItemVector(MoveDirection moveDirection)
    {
        //向左滑动是++
        if (moveDirection == MoveDirection.Left)
        {
            // Example with W = 600 and center 0: once the content passes x = 300, the slots shift
            // to 0, 600 and 1200, and the content settles at 600 instead of snapping back.
            if (_ScrollRectTransform.anchoredPosition.x > _itemsVector2[1].x + _ItemBound.x / 2)
            {
                MoveItemVectorRight();
                _isHasMoveState = true;
            }
        }
        
        //向右滑动是--
        if (moveDirection == MoveDirection.Right)
        {
            // Mirror case: passing x = -300 makes the slots -1200, -600 and 0, and the content
            // settles at -600.
            if (_ScrollRectTransform.anchoredPosition.x < _itemsVector2[1].x - _ItemBound.x / 2)
            {
                MoveItemVectorLeft();
                _isHasMoveState = true;
            }
        }
    }

    /// <summary>
    /// Advances one page: the slots move one width left, and the leftmost item moves past the right
    /// end and gets the page after the new current one.
    /// </summary>
    private void MoveItemVectorLeft()
    {
        //左移动
        //位置变化
        for (int i = _itemShowCount - 1; i > 0; i--)
        {
            _itemsVector2[i] = _itemsVector2[i - 1];
        }
        _itemsVector2[0] = _itemsVector2[1] - new UnityEngine.Vector2(_ItemBound.x,_basePositionY);
        //取出物体数据
        var _item = _itemList[0];
        // Positions are local to the content. W minus center puts it one width right of the new
        // center: with W = 600 and center -600, it goes to local 1200.
        _item.recttransform.anchoredPosition = new UnityEngine.Vector2(_ItemBound.x -_itemsVector2[1].x, _basePositionY);
        _itemList.RemoveAt(0);
        _itemList.Add(_item);
        PreItemIndex++;
        _sliderIndex--;
        // With 5 keys and PreItemIndex 4, the recycled right item shows index 0.
        int index = _preItemIndex + 1;
        if (index >= _key2Dict.Count)
        {
            index = 0;
        }

        _item.RefleshCompMessage(messageKey, _messageDict[_key2Dict[index]]);
        if (onPageChange != null)
        {
            onPageChange(PreItemIndex);
        }
    }
    
    /// <summary>
    /// Goes back one page, the reverse of MoveItemVectorLeft: the rightmost item moves before the
    /// left end and gets the page before the new current one.
    /// </summary>
    private void MoveItemVectorRight()
    {
        //向右移动
        //位置变化
        for (int i = 0; i < _itemShowCount - 1; i++)
        {
            _itemsVector2[i] = _itemsVector2[i + 1];
        }
        _itemsVector2[2] = _itemsVector2[1] + new UnityEngine.Vector2(_ItemBound.x,_basePositionY);
        //取出物体数据
        var _item = _itemList[2];
        // With W = 600 and center 600, -W minus center places it at local -1200, one width left of
        // the new center.
        _item.recttransform.anchoredPosition = new UnityEngine.Vector2(-_ItemBound.x -_itemsVector2[1].x, _basePositionY);
        _itemList.RemoveAt(2);
        _itemList.Insert(0, _item);
        PreItemIndex--;
        _sliderIndex++;
        int index = PreItemIndex - 1;
        if (index < 0)
        {
            index = _key2Dict.Count - 1;
        }
        
        _item.RefleshCompMessage(messageKey, _messageDict[_key2Dict[index]]);
        if (onPageChange != null)
        {
            onPageChange(PreItemIndex);
        }
    }
    //滑动到目的位置
    public void GoToAimPosition(uint index)
    {
        // Pages are counted from 1 here; 0 and values above the key count are rejected with an
        // error log and change nothing.
        if (index == 0 || index > (uint)_key2Dict.Count)
        {
            UnityEngine.Debug.LogError("这里传值错误了");
            return;
        }
        if (!_isDraging)
        {
            // The 1-based argument becomes the 0-based index; the items are refreshed even when that page
            // is already current, so an open shows the latest data.
            PreItemIndex = (int)index - 1;
            // _sliderIndex only sets the center slot x (index × W). Items are placed relative to
            // it, so the content simply slides from its current x to the new one.
            _sliderIndex = PreItemIndex;
            RefleshItemsFromPreItemIndex();
            ResetSliderDataForAutoSlider();
            if (onPageChange != null)
            {
                onPageChange(PreItemIndex);
            }
        }
    }

    /// <summary>
    /// 左滑
    /// </summary>
    public bool GoToLeftAimPosition()
    {
        // Steps are refused while dragging or while a previous move is still settling, and false
        // is returned.
        if (!_isDraging && _canvasGroup.blocksRaycasts)
        {
            PreItemIndex--;
            // _sliderIndex moves opposite to the page index, so the center slot shifts one width
            // right and the content slides right, as after a drag to the right.
            _sliderIndex++;
            RefleshItemsFromPreItemIndex();
            ResetSliderDataForAutoSlider();
            if (onPageChange != null)
            {
                onPageChange(PreItemIndex);
            }
            return true;
        }
        return false;
    }
    
    /// <summary>
    ///右滑
    /// </summary>
    public bool GoToRightAimPosition()
    {
        if (!_isDraging && _canvasGroup.blocksRaycasts)
        {
            PreItemIndex++;
            _sliderIndex--;
            RefleshItemsFromPreItemIndex();
            ResetSliderDataForAutoSlider();
            if (onPageChange != null)
            {
                onPageChange(PreItemIndex);
            }

            return true;
        }

        return false;
    }
    //通过PreItemIndex 重新刷新所有的Item 位置 Y为常量
    void RefleshItemsFromPreItemIndex()
    {
        //刷新偏移值到底层
        for (int i = 0; i < _itemShowCount; i++)
        {
            // Slot i is W × (_sliderIndex + i - 1): with W = 600 and _sliderIndex 2 this gives
            // 600, 1200 and 1800.
            _itemsVector2[i] = new UnityEngine.Vector2(_ItemBound.x * (_sliderIndex + i  - 1), _basePositionY);
        }
        for (int i = 0; i < _itemShowCount; i++)
        {
            // Items 0, 1 and 2 show the pages before, at and after PreItemIndex, each wrapped into
            // range: with 5 keys and PreItemIndex 0, they show indices 4, 0 and 1.
            int index = PreItemIndex + i - 1;
            if (index < 0)
            {
                index = _key2Dict.Count - 1;
            }
            else if (index >= _key2Dict.Count)
            {
                index = 0;
            }
            // Subtracting the center slot puts the items at -W, 0 and W from the parent's origin
            // once the content reaches that slot.
            _itemList[i].recttransform.anchoredPosition = new UnityEngine.Vector2((i - 1) * _ItemBound.x - _itemsVector2[1].x, _basePositionY);
            _itemList[i].RefleshCompMessage(messageKey, _messageDict[_key2Dict[index]]);
        }
    }
    /// <summary>
    /// 在代码中无法使用EndDrag等操作，将当前状态整理为等同于EndDrage的状态，用于动态滚动
    /// </summary>
    void ResetSliderDataForAutoSlider()
    {
        // Reproduces the end state of OnEndDrag after a page turn, so DoLateUpdate animates the
        // content to the new center.
        _aimPosition =  _itemsVector2[1];
        _lastDragPosition = UnityEngine.Vector2.zero;
        _currentDragPosition = UnityEngine.Vector2.zero;
        _speed = 100f;
        _isDraging = false;
        _canvasGroup.blocksRaycasts = false;
        _isHasMoveState = false;
    }
    
    //销毁slider 组件
    public void DoDestroySliderController()
    {
        // Removing the listener component stops the drag callbacks before the items are recycled.
        UnityEngine.Object.Destroy(_sliderGameObj.GetComponent<MDragEventTriggerListener>());
        for (int i = 0; i < _itemList.Count; i++)
        {
            _itemList[i].DoRecycleItems();
        }
    }
    
    public void DoLateUpdate()
    {
        // Runs only between drags, and only until the speed is zeroed at the end of a settle.
        if (_isDraging == false && _speed != 0)
        {
            float speed = _speed;
            var pos = UnityEngine.Vector2.zero;
            // SmoothDamp uses unscaled delta and a smooth time of 0.135 s. speed is the velocity
            // carried between frames and is seeded at 100 by the callers.
            pos.x = UnityEngine.Mathf.SmoothDamp(_ScrollRectTransform.anchoredPosition[0], _aimPosition.x,ref speed, 0.135f, float.PositiveInfinity, UnityEngine.Time.unscaledDeltaTime);
            // Input is unblocked once a frame moves the content less than 5 units, just before it
            // stops.
            if (UnityEngine.Mathf.Abs(_ScrollRectTransform.anchoredPosition.x - pos.x) < 5f)
            {
                _canvasGroup.blocksRaycasts = true;
            }
            // Below a velocity of 2, the content snaps to the aim and _speed becomes 0, which
            // stops updates until the next drag or page call.
            if (UnityEngine.Mathf.Abs(speed) < 2)
            {
                speed = 0;
                pos.x = _aimPosition.x;
            }

            _speed = speed;
            // pos starts as zero and only its x is set, so the content's y is written as 0 on
            // every animated frame.
            _ScrollRectTransform.anchoredPosition = pos;
        }
    }
}
