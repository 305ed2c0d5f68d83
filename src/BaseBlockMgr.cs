using UnityEngine;
using System;
using System.Collections.Generic;
using Dalmevia;


/// <summary>
/// Base Block Manager
/// 
/// 所有关卡内容生成器的基类，封装了生成砖块的基本方法，具有：
/// 1，通关、失败，
/// 2，下落、砖块生成，
/// 3，处理炸弹砖块，
/// 4，控制砖块移动速度，
/// 5，计分
/// 
/// 所有的相关关卡都需要继承这个基类
/// 
/// </summary>

public abstract class BaseBlockMgr : VLogic
{
    // Block manager type
    protected BlockMgrType _blockMgrType;
    
    protected BlockMgrEventProxy _eventProxy;
    
    // stage key
    protected int _key;

    // stage access level limit
    protected int _stageLevel; 

    // 复活状态
    protected int _reviveState = 1;

    // present score
    protected int _presentScore;
    /// <summary>
    /// Value only exposed through presentHighestNum; nothing in this class sets it.
    /// </summary>
    protected int _presentHighestNum;

    protected bool _isReady;

    // Attr
    protected GamingScene _gamingScene;
    
    // 共享属性，用于减少属性创建的消耗
    protected StageMgrArrtibute mgrAttr;

    // 该关的所有BlokcEntity的父节点
    protected Transform _blockParentTf;

    // 是否需要继续中断下落的操作
    protected int _isNeed2CanelNextDownAction = 0;
    
    protected List<BaseBlock> _allBlocksEntityList = new List<BaseBlock>();
    protected List<BaseProp>  _allPropsEntityList  = new List<BaseProp>();

    protected bool _needToMoveDown;
    protected bool _needToMoveCenter;
    protected Vector3 _moveCenterPos = Vector3.zero;
    protected Vector3 _moveDownPos   = Vector3.zero;
    protected int _moveCountDown;
    
    // 实际已执行的下落行数
    protected int _parentDownCounter;
    protected int _moveAnimLine = 1;

    #region Override Interface Method

    /// <summary>
    /// 更新UI信息
    /// </summary>
    public abstract void UpdateUIMessage();

    /// <summary>
    /// 重新开始游戏
    /// </summary>
    /// <returns></returns>
    public abstract int RestartGame();

    /// <summary>
    /// 创建下一行BlockEntity
    /// </summary>
    public abstract void CreateNextLineBlocks();

    /// <summary>
    /// 处理已经下落到最底部的砖块
    /// </summary>
    public abstract void Deal2EndOfTurn(int key, out bool isGameFinished);

    /// <summary>
    /// 处理复活游戏
    /// </summary>
    public abstract bool Deal2ReviveGame(Transform transform, out bool isGameFinished);

    /// <summary>
    /// 处理清除上次该关卡游戏留下的信息
    /// </summary>
    public abstract void Deal2ClearAllMsg(bool clearPrefs = true, bool showEffect = false);

    /// <summary>
    /// 计算被消除掉砖块的分数
    /// </summary>
    /// <param name="score"></param>
    /// <param name="position"></param>
    /// <param name="isReset"></param>
    public abstract void CalculateCrashedScore(int score, Vector3 position, bool isReset = false);

    /// <summary>
    /// 回退上次砖块消除操作
    /// </summary>
    public abstract void Deal2BackLastStep(out int ballCount, out int tempBallCount, out float positionX);

    /// <summary>
    /// 处理完成游戏
    /// </summary>
    public abstract void Deal2FinishedGame();

    /// <summary>
    /// 处理游戏失败
    /// </summary>
    public abstract void Deal2FailedGame();

    /// <summary>
    /// 处理保存游戏信息
    /// </summary>
    public abstract void Deal2SaveGameProcess();

    /// <summary>
    /// 处理游戏信息在界面上的更新
    /// </summary>
    public abstract void Deal2UpdateGameUIInfo();

    /// <summary>
    /// 处理是否结束游戏
    /// </summary>
    /// <returns></returns>
    public abstract bool Deal2JudgeGameFinished();

    #endregion

    #region Constructor

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="parent">引擎层对象</param>
    /// <param name="scene">关卡数据</param>
    /// <param name="key">关卡</param>
    /// <param name="type">关卡类型</param>
    /// <param name="eventProxy">需要处理的事件集合，控制类通过BlockMgr获得的DeadLine等等类</param>
    public BaseBlockMgr(Transform parent, GamingScene scene, int key, BlockMgrType type, BlockMgrEventProxy eventProxy)
    {
        _blockMgrType = type;
        _eventProxy = eventProxy;

        _gamingScene = scene;

        // 享元获取
        if (MM.MDataAssetModule().Try2GetAttrInDic(_blockMgrType, out mgrAttr))
        {
            Debug.Log("享元成功");
        }
        else
        {
            Debug.Log("享元失败");
            mgrAttr = new StageMgrArrtibute(_gamingScene.sceneRowData.blockSize, _gamingScene.sceneRowData.maxContentColumn, _gamingScene.sceneRowData.maxContentRow, _gamingScene.offsetY);
            MM.MDataAssetModule().AddBlockMgrAttrInDic(_blockMgrType, mgrAttr);
        }

        _key = key;

        // Every block and prop is parented here, so moving this one transform moves the whole
        // grid.
        _blockParentTf = new GameObject("砖块们的爸爸").transform;

        _blockParentTf.SetParent(parent);
        _blockParentTf.position = mgrAttr.ParentDefaultPos;
    }

    #endregion

    #region Get/Set

    /// <summary>
    /// Get the type we defined
    /// </summary>
    public BlockMgrType blockMgrType => _blockMgrType;
    public int stageKey => _key;
    public int stageLevel => _stageLevel; // 影响该关卡生成消除砖块的概率以及其他一些限制规则，取决于具体内容生成器的实现

    public int presentScore => _presentScore;
    public int presentHighestNum => _presentHighestNum;

    public bool isReady => _isReady;

    public int ReviveState => _reviveState;

    #endregion

    #region Override VLogic

    public override void DoUpdate()
    {
        base.DoUpdate();

        // Destroyed or null entries are pruned while iterating; the i-- keeps the index on the
        // element that shifted into the removed slot.
        for (int i = 0; i < _allBlocksEntityList.Count; i++)
        {
            if (_allBlocksEntityList[i] != null && !_allBlocksEntityList[i].isDestroyed)
            {
                _allBlocksEntityList[i].DoUpdate();
            }
            else
            {
                _allBlocksEntityList.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < _allPropsEntityList.Count; i++)
        {
            if (_allPropsEntityList[i] != null && !_allPropsEntityList[i].isDestroyed)
            {
                _allPropsEntityList[i].DoUpdate();
            }
            else
            {
                _allPropsEntityList.RemoveAt(i);
                i--;
            }
        }

        if (_blockParentTf != null)
        {
            if (_needToMoveDown)
            {
                _moveCountDown--;
                if (_moveCountDown < 0)
                {
                    // The lerp factor scales with frame time, so the approach speed roughly
                    // follows real time. The 0.01 distance check snaps the last bit so the lerp
                    // does not creep forever.
                    _blockParentTf.transform.position = Vector3.Lerp(_blockParentTf.transform.position, _moveDownPos, Time.deltaTime * 20f);
                    if (Vector3.Distance(_blockParentTf.transform.position, _moveDownPos) < 0.01f)
                    {
                        _blockParentTf.transform.position = _moveDownPos;
                        _needToMoveDown = false;
                        // The overshoot phase hands off to the settle phase in the same frame, so
                        // both lerps can run in one DoUpdate.
                        _needToMoveCenter = true;
                    }
                }
            }

            if (_needToMoveCenter)
            {
                _blockParentTf.transform.position = Vector3.Lerp(_blockParentTf.transform.position, _moveCenterPos, Time.deltaTime * 15f);
                if (Vector3.Distance(_blockParentTf.transform.position, _moveCenterPos) < 0.01f)
                {
                    _blockParentTf.transform.position = _moveCenterPos;
                    // Both move flags are cleared before Deal2ParentTFMoved, so a subclass
                    // override can start the next move from inside that callback.
                    ResetBlocksParentTF();
                    Deal2ParentTFMoved();
                }
            }
        }
    }

    public override void DoLateUpdate()
    {
        base.DoLateUpdate();

        for (int i = 0; i < _allBlocksEntityList.Count; i++)
        {
            // Unlike DoUpdate, this loop has no null check, so the lists must not hold null
            // entries by the time late and fixed updates run.
            if (!_allBlocksEntityList[i].isDestroyed)
            {
                _allBlocksEntityList[i].DoLateUpdate();
            }
            else
            {
                _allBlocksEntityList.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < _allPropsEntityList.Count; i++)
        {
            if (!_allPropsEntityList[i].isDestroyed)
            {
                _allPropsEntityList[i].DoLateUpdate();
            }
            else
            {
                _allPropsEntityList.RemoveAt(i);
                i--;
            }
        }
    }

    public override void DoFixedUpdate()
    {
        base.DoFixedUpdate();

        for (int i = 0; i < _allBlocksEntityList.Count; i++)
        {
            if (!_allBlocksEntityList[i].isDestroyed)
            {
                _allBlocksEntityList[i].DoFixedUpdate();
            }
            else
            {
                _allBlocksEntityList.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < _allPropsEntityList.Count; i++)
        {
            if (!_allPropsEntityList[i].isDestroyed)
            {
                _allPropsEntityList[i].DoFixedUpdate();
            }
            else
            {
                _allPropsEntityList.RemoveAt(i);
                i--;
            }
        }
    }

    public override void DoDestroy()
    {
        // Entities are destroyed before the lists are cleared, and the move state is reset before
        // the parent object is removed, so no later update tries to move a destroyed transform.
        DestoryAllBlocksEntity();
        _allBlocksEntityList.Clear();

        DestoryAllPropsEntity();
        _allPropsEntityList.Clear();

        ResetBlocksParentTF();

        // DestroyImmediate removes the parent at once rather than at end of frame, and its
        // children go with it.
        GameObject.DestroyImmediate(_blockParentTf.gameObject);

        base.DoDestroy();
    }

    #endregion

    #region Protected Method

    /// <summary>
    /// 根据给定信息创建Entity
    /// </summary>
    /// <param name="type">类型</param>
    /// <param name="number">数值</param>
    /// <param name="row">行数</param>
    /// <param name="column">列数</param>
    /// <param name="scene">gamingScene信息</param>
    protected void CreateEntityByInfo(int type, int number, int row, int column, GamingScene scene)
    {
        // Type 0 marks an empty cell and creates nothing.
        if (type == 0) { return; }

        BaseBlock newBlock = null;
        BaseProp newProp = null;

        // A positive number means a block with that many hits. Zero or a negative number creates a
        // prop, which does not use the number.
        if (number > 0)
        {
            newBlock = BounceFactory.CreateBaseBlockByType(type, number, row, column, this, _gamingScene);
        }
        else
        {
            newProp = BounceFactory.CreateBasePropByType(type, row, column, this, _gamingScene);
        }

        if (newBlock != null)
        {
            newBlock.transform.SetParent(_blockParentTf.transform);
            // Local position is column and row times the block size. Row 0 sits at the parent's
            // origin, and larger rows are higher.
            newBlock.transform.localPosition = new Vector3(column * mgrAttr.BlockSize.x, row * mgrAttr.BlockSize.y, 0);

            _allBlocksEntityList.Add(newBlock);
        }
        if (newProp != null)
        {
            newProp.transform.SetParent(_blockParentTf.transform);
            newProp.transform.localPosition = new Vector3(column * mgrAttr.BlockSize.x, row * mgrAttr.BlockSize.y, 0);

            _allPropsEntityList.Add(newProp);
        }
    }

    /// <summary>
    /// 判断砖块是否全部已被击中
    /// </summary>
    /// <returns></returns>
    protected bool IsAllBlockCrashed()
    {
        for (var i = 0; i < _allBlocksEntityList.Count; i++)
        {
            if (_allBlocksEntityList[i] != null && !_allBlocksEntityList[i].isDestroyed) { return false; }
        }
        return true;
    }

    /// <summary>
    /// 判断最底部砖块已经达到需要提醒Warning的阶段
    /// </summary>
    /// <returns></returns>
    public bool IsBlocksWarningTips()
    {
        for (var i = 0; i < _allBlocksEntityList.Count; i++)
        {
            // A block is one row above the bottom when its own row minus the rows already dropped
            // equals 1. For example, a block at row 5 after 4 drops gives 5 - 4 = 1 and triggers
            // the warning.
            if (_allBlocksEntityList[i] != null && !_allBlocksEntityList[i].isDestroyed && _allBlocksEntityList[i].row - _parentDownCounter == 1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 指定行数抹除掉砖块
    /// </summary>
    /// <param name="maxRow"></param>
    /// <returns></returns>
    public bool DestroyBlocksRowLessThanmaxRow(int maxRow)
    {
        for (var i = 0; i < _allBlocksEntityList.Count; i++)
        {
            if(!_allBlocksEntityList[i].isDestroyed && _allBlocksEntityList[i].row <= maxRow) 
            {
                // Rows up to and including maxRow are zeroed. The method always returns true.
                _allBlocksEntityList[i].number = 0;
            }
        }
        return true;
    }

    /// <summary>
    /// 销毁所有砖块
    /// </summary>
    public void DestoryAllBlocksEntity(bool showEffect = false)
    {
        if (showEffect)
        {
            for (var i = 0; i < _allBlocksEntityList.Count; i++)
            {
                if (!_allBlocksEntityList[i].isDestroyed)
                {
                    _allBlocksEntityList[i].ShowNormalDeadEffect();
                    _allBlocksEntityList[i].DoDestroy();
                }
            }
        }
        else
        {
            for (var i = 0; i < _allBlocksEntityList.Count; i++)
            {
                if (!_allBlocksEntityList[i].isDestroyed)
                {
                    _allBlocksEntityList[i].DoDestroy();
                }
            }
        }
    }

    /// <summary>
    /// 销毁所有道具
    /// </summary>
    public void DestoryAllPropsEntity(bool showEffect = false)
    {
        if (showEffect)
        {
            for (var i = 0; i < _allPropsEntityList.Count; i++)
            {
                if (!_allPropsEntityList[i].isDestroyed)
                {
                    _allPropsEntityList[i].ShowNormalDeadEffect();
                    _allPropsEntityList[i].DoDestroy();
                }
            }
        }
        else
        {
            for (var i = 0; i < _allPropsEntityList.Count; i++)
            {
                if (!_allPropsEntityList[i].isDestroyed)
                {
                    _allPropsEntityList[i].DoDestroy();
                }
            }
        }
    }

    /// <summary>
    /// 击穿对应行被，isCrashed
    /// </summary>
    /// <param name="row">砖块所在行数</param>
    /// <param name="damage">伤害数值</param>
    /// <param name="isCrashed">检查其中是否有特殊砖块可以一击碎</param>
    public void HitBlocksByRow(int row, int damage, bool isCrashed = false)
    {
        for (var i = 0; i < _allBlocksEntityList.Count; i++)
        {
            if (_allBlocksEntityList[i].row == row && !_allBlocksEntityList[i].isDestroyed)
            {
                if (!isCrashed)
                {
                    // Damage is subtracted with no floor, so the number can go below zero. Setting
                    // it to 0 instead is the one-hit path.
                    _allBlocksEntityList[i].number -= damage;
                }
                else
                {
                    _allBlocksEntityList[i].number = 0;
                }
            }
        }
    }

    /// <summary>
    /// 击穿对应行，mincolum到maxcolum的砖块，isCrashed
    /// </summary>
    /// <param name="row">砖块所在行数</param>
    /// <param name="damage">伤害数值</param>
    /// <param name="isCrashed">检查其中是否有特殊砖块可以一击碎</param>
    public void HitBlocksByRow(int row, int minColumn, int maxColumn, int damage, bool isCrashed = false)
    {
        // Bounds may be passed in either order; both ends are inclusive.
        int realMinColumn = Mathf.Min(minColumn, maxColumn);
        int realMaxColumn = Mathf.Max(minColumn, maxColumn);
        for (var i = 0; i < _allBlocksEntityList.Count; i++)
        {
            if (_allBlocksEntityList[i].row == row && !_allBlocksEntityList[i].isDestroyed 
                && _allBlocksEntityList[i].column >= realMinColumn && _allBlocksEntityList[i].column <= realMaxColumn)
            {
                if (!isCrashed)
                {
                    _allBlocksEntityList[i].number -= damage;
                }
                else
                {
                    _allBlocksEntityList[i].number = 0;
                }
            }
        }
    }

    /// <summary>
    /// 击穿对应列被，isCrashed
    /// </summary>
    /// <param name="column">砖块所在列数</param>
    /// <param name="damage">伤害数值</param>
    /// <param name="isCrashed">检查其中是否有特殊砖块可以一击碎</param>
    public void HitBlocksByColumn(int column, int damage, bool isCrashed = false)
    {
        for (var i = 0; i < _allBlocksEntityList.Count; i++)
        {
            if (_allBlocksEntityList[i].column == column && !_allBlocksEntityList[i].isDestroyed)
            {
                if (!isCrashed)
                {
                    _allBlocksEntityList[i].number -= damage;
                }
                else
                {
                    _allBlocksEntityList[i].number = 0;
                }
            }
        }
    }

    /// <summary>
    /// 击穿对应列被，minRow到maxRow，isCrashed
    /// </summary>
    /// <param name="column">砖块所在列数</param>
    /// <param name="damage">伤害数值</param>
    /// <param name="isCrashed">检查其中是否有特殊砖块可以一击碎</param>
    public void HitBlocksByColumn(int column, int minRow, int maxRow, int damage, bool isCrashed = false)
    {
        int realMinRow = Mathf.Min(minRow, maxRow);
        int realMaxRow = Mathf.Max(minRow, maxRow);
        for (var i = 0; i < _allBlocksEntityList.Count; i++)
        {
            if (_allBlocksEntityList[i].column == column && !_allBlocksEntityList[i].isDestroyed 
                && _allBlocksEntityList[i].row >= realMinRow && _allBlocksEntityList[i].row <= realMaxRow)
            {
                if (!isCrashed)
                {
                    _allBlocksEntityList[i].number -= damage;
                }
                else
                {
                    _allBlocksEntityList[i].number = 0;
                }
            }
        }
    }

    /// <summary>
    /// 击穿对应行>=的砖块，isCrashed
    /// </summary>
    /// <param name="row">砖块所在行数</param>
    /// <param name="damage">伤害数值</param>
    /// <param name="isCrashed">检查其中是否有特殊砖块可以一击碎</param>
    public void HitBlocksGreaterRow(int row, int damage, bool isCrashed = false)
    {
        BaseBlock tempBlock = null;
        for (var i = 0; i < _allBlocksEntityList.Count; i++)
        {
            tempBlock = _allBlocksEntityList[i];
            if (tempBlock != null && tempBlock.row >= row && !tempBlock.isDestroyed)
            {
                if (!isCrashed)
                {
                    tempBlock.number -= damage;
                }
                else
                {
                    tempBlock.number = 0;
                }
            }
        }
    }

    /// <summary>
    /// 击穿对应行<=的砖块，isCrashed
    /// </summary>
    /// <param name="row">砖块所在行数</param>
    /// <param name="damage">伤害数值</param>
    /// <param name="isCrashed">检查其中是否有特殊砖块可以一击碎</param>
    public void HitBlocksSmallerRow(int row, int damage, bool isCrashed = false)
    {
        BaseBlock tempBlock = null;
        for (var i = 0; i < _allBlocksEntityList.Count; i++)
        {
            tempBlock = _allBlocksEntityList[i];
            if (tempBlock != null && !tempBlock.isDestroyed && tempBlock.row <= row)
            {
                if (!isCrashed)
                {
                    tempBlock.number -= damage;
                }
                else
                {
                    tempBlock.number = 0;
                }
            }
        }
    }

    /// <summary>
    /// 击穿所有砖块，isCrashed
    /// </summary>
    /// <param name="damage">伤害数值</param>
    /// <param name="isCrashed">检查其中是否有特殊砖块可以一击碎</param>
    public void HitAllBlocks(int damage, bool isCrashed)
    {
        BaseBlock tempBlock = null;
        for (var i = 0; i < _allBlocksEntityList.Count; i++)
        {
            tempBlock = _allBlocksEntityList[i];
            if (tempBlock != null && !tempBlock.isDestroyed)
            {
                if (!isCrashed)
                {
                    tempBlock.number -= damage;
                }
                else
                {
                    tempBlock.number = 0;
                }
            }
        }
    }

    /// <summary>
    /// 砖块值按照百分比减少
    /// </summary>
    /// <param name="percent">百分比</param>
    public void HitAllBlocks(float percent)
    {
        // Percentages above 100 are capped at 99, so each block keeps at least 1% of its number
        // before flooring. Exactly 100 is not capped and zeroes every block.
        if(percent > 100f)
            percent = 99f;

        BaseBlock tempBlock = null;
        for (var i = 0; i < _allBlocksEntityList.Count; i++)
        {
            tempBlock = _allBlocksEntityList[i];
            if (tempBlock != null && !tempBlock.isDestroyed)
            {
                // The result is floored. For example, 7 at 50% gives FloorToInt(3.5) = 3, and a
                // block at 1 hit by any positive percent goes to 0.
                tempBlock.number = Mathf.FloorToInt(tempBlock.number * (1 - percent / 100f));
            }
        }
    }

    public bool MoveAllBlockUpLine(int count)
    {
        // The upward move is refused while another move is running, or when count is 0. Any
        // non-zero count moves exactly one row.
        if(count != 0 && !_needToMoveDown && !_needToMoveCenter)
        {
            // Not ready until Deal2ParentTFMoved runs at the end of the move.
            _isReady = false;
            MoveBlocksDownOneLine(-1);
            return true;
        }
        
        return false;
    }

    public bool ChangeBlocksToBoomBlock()
    {
        // Type codes for bomb blocks. A pick takes them in this order, so with two blocks only the
        // first two types are used.
        int[] tempBoomTypes = new int[3] { 8, 10, 7 };

        // Count includes destroyed entries not yet pruned, so a picked block may already be dead.
        int presentBlockCount = _allBlocksEntityList.Count;
        if (presentBlockCount <= 0)
        {
            return false;
        }
        else if (presentBlockCount <= 2)
        {
            for (int i = 0; i < presentBlockCount; i++)
            {
                VEffect effect = new VEffect((int)EffectType.BlockCrashEffect1_10011, true);

                effect.transform.position = _allBlocksEntityList[i].transform.position;
                _gamingScene.AddEffect(effect);
            }
            for (int i = 0; i < presentBlockCount; i++)
            {
                _allBlocksEntityList[i].DoDestroy();
                // With one or two blocks, each one becomes a bomb whose number is 1.
                int type = tempBoomTypes[i];
                CreateEntityByInfo(type, 1, _allBlocksEntityList[i].row, _allBlocksEntityList[i].column, _allBlocksEntityList[i].ownerScene as GamingScene);
            }
        }
        else
        {
            int[] randomIndex = new int[3];
            int j = 0;
            // Indices are drawn until three distinct ones are found. This loop only ends because
            // the branch needs at least three entries.
            while (j < 3)
            {
                randomIndex[j] = UnityEngine.Random.Range(0, presentBlockCount);
                bool canAdd = true;
                for (int k = 0; k < j; k++)
                {
                    if(randomIndex[k] == randomIndex[j])
                    {
                        canAdd = false;
                    }
                }
                if(canAdd) { j++; }
            }
            for (int i = 0; i < 3; i++)
            {
                VEffect effect = new VEffect((int)EffectType.BlockCrashEffect1_10011, true);

                effect.transform.position = _allBlocksEntityList[randomIndex[i]].transform.position;
                _gamingScene.AddEffect(effect);
            }
            for (int i = 0; i < 3; i++)
            {
                int type = tempBoomTypes[i];
                // The old block is destroyed before its replacement is created. Its row, column
                // and scene are still read from the same list entry afterwards, and the new block
                // is appended at the end of the list, so the picked indices stay valid.
                _allBlocksEntityList[randomIndex[i]].DoDestroy();
                CreateEntityByInfo(type, 1, _allBlocksEntityList[randomIndex[i]].row, _allBlocksEntityList[randomIndex[i]].column, _allBlocksEntityList[randomIndex[i]].ownerScene as GamingScene);
            }
        }
        return true;
    }

    public void CrashLowestRowBlock(int count)
    {
        // If there are no live blocks, row stays int.MaxValue. Then row + count - 1 below can
        // overflow, and the single-row branch places its effect far off-screen.
        int row = int.MaxValue;
        for (int i = 0, length = _allBlocksEntityList.Count; i < length; i++)
        {
            if (!_allBlocksEntityList[i].isDestroyed)
            {
                row = _allBlocksEntityList[i].row < row ? _allBlocksEntityList[i].row : row;
            }
        }

        if(count > 1)
        {
            // For count > 1, every row from the lowest up to count - 1 rows above it is cleared.
            // For example, lowest row 3 with count 2 clears rows 3 and 4.
            HitBlocksSmallerRow(row + count - 1, 1, true);
        }
        else
        {
            VEffect effect = new VEffect((int)EffectType.BlockCrashEffect3_LowestRow_10009, true);

            // The effect is placed in world space at the lowest row's height: row times block
            // height plus the parent's current y.
            effect.transform.position = new Vector3(0, row * mgrAttr.BlockSize.y + _blockParentTf.transform.position.y, 0);
            _gamingScene.AddEffect(effect);

            BaseBlock tempBlock = null;
            for (int i = 0, length = _allBlocksEntityList.Count; i < length; i++)
            {
                tempBlock = _allBlocksEntityList[i];
                if (tempBlock != null && tempBlock.row == row && !tempBlock.isDestroyed)
                {
                    tempBlock.number = 0;
                }
            }
        }
    }

    public int IsNeed2CancelNextDownAction => _isNeed2CanelNextDownAction;
    
    /// <summary>
    /// 标记为仍旧需要实施的次数
    /// </summary>
    public void CancelDownAction(int count)
    {
        // This overwrites rather than adds. It sets how many upcoming one-row drops will be
        // skipped.
        _isNeed2CanelNextDownAction = count;
    }

    /// <summary>
    /// 通过Transform获取对应的Entity
    /// </summary>
    public T GetEntityByTransform<T>(Transform childTf) where T : BounceEntity
    {
        for (int i = 0, length = _allBlocksEntityList.Count; i < length; i++)
        {
            // Matches either the async-loaded child object or the entity's own transform. Blocks
            // are searched before props, and the first match wins.
            if(_allBlocksEntityList[i].asyncGameObject != null && _allBlocksEntityList[i].asyncGameObject.transform == childTf)
            {
                // Returns null if the match is not of type T.
                return _allBlocksEntityList[i] as T;
            }
            else if(_allBlocksEntityList[i].transform == childTf)
            {
                return _allBlocksEntityList[i] as T;
            }
        }
        for (int i = 0, length = _allPropsEntityList.Count; i < length; i++)
        {
            if (_allPropsEntityList[i].asyncGameObject != null && _allPropsEntityList[i].asyncGameObject.transform == childTf)
            {
                return _allPropsEntityList[i] as T;
            }
            else if (_allPropsEntityList[i].transform == childTf)
            {
                return _allPropsEntityList[i] as T;
            }
        }
        return null;
    }
    
    #endregion

    #region Private/Protected Method

    /// <summary>
    /// 处理方块下落一行的逻辑
    /// </summary>
    protected void MoveBlocksDownOneLine(int animLine = 1)
    {
        // A pending cancel only absorbs a normal one-row drop. Upward moves (animLine = -1) or
        // multi-row moves are never cancelled and leave the counter unchanged.
        if (_isNeed2CanelNextDownAction > 0 && animLine == 1)
        {
            _isNeed2CanelNextDownAction--;
            // A cancelled drop still has to mark the manager ready, because Deal2ParentTFMoved,
            // which normally sets it, will not run.
            _isReady = true;
            return;
        }

        // Only one move can run at a time; a request made while a move is in progress is dropped,
        // not queued, and leaves _moveAnimLine to the move in progress.
        if (_needToMoveDown || _needToMoveCenter) { return; }
        // Deal2ParentTFMoved adds _moveAnimLine to _parentDownCounter when this move finishes.
        _moveAnimLine = animLine;
        
        if (_blockParentTf != null)
        {
            // Target position is one row height per animLine lower than where the parent is now; a
            // negative animLine (as in MoveAllBlockUpLine) moves the row up instead.
            _moveCenterPos = _blockParentTf.transform.position + new Vector3(0, -animLine * mgrAttr.BlockSize.y, 0);
            // The parent first overshoots past the target by a third of a row, then settles back
            // to _moveCenterPos, giving a bounce. For example, with BlockSize.y = 0.9 and animLine
            // = 1, it goes 1.2 down and then returns to 0.9 down.
            _moveDownPos = _moveCenterPos + new Vector3(0, -animLine * mgrAttr.BlockSize.y / 3, 0);
            _needToMoveDown = true;
            // The move starts only after a 15-update delay; DoUpdate counts this down before any
            // lerp is applied.
            _moveCountDown = 15;
        }
    }

    /// <summary>
    /// 重置BlockParentTF
    /// </summary>
    protected void ResetBlocksParentTF()
    {
        _needToMoveDown = false;
        _needToMoveCenter = false;
        _moveCenterPos = Vector3.zero;
        _moveDownPos = Vector3.zero;
    }

    /// <summary>
    /// 块父节点完成移动之后的操作
    /// </summary>
    protected virtual void Deal2ParentTFMoved()
    {
        // _parentDownCounter is the net number of rows moved down and goes down when rows move up.
        // The warning test compares block rows against it.
        _parentDownCounter += _moveAnimLine;
        if (IsBlocksWarningTips())
        {
            _eventProxy.NotifyClosedDeadWarning();
        }
        _isReady = true;
    }

    #endregion
}
