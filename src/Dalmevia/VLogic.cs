/*
 * Base for a tree of logic objects: each one keeps a drive list of children and forwards update,
 * fixed update, late update and OnGUI calls to them. Each pass iterates a snapshot that is copied
 * from the drive list whenever that list has changed. Children added during a pass therefore run
 * from the next pass, and removed ones are skipped through a removed list. DoDestroy destroys
 * children before marking the parent destroyed. The temp index, count and logic fields are shared
 * by all passes of an instance.
 */
namespace Dalmevia
{
    using UnityEngine;
    using System.Collections.Generic;

    /// <summary>
    /// 逻辑认为
    /// </summary>
    public abstract class VLogic
    {
        protected VLogic() 
        { }


        private bool _isDestroyed = false;
        public bool isDestroyed
        {
            get
            {
                return _isDestroyed;
            }
        }

        #region Drive
        /// <summary>
        /// 每帧驱动列表
        /// </summary>
        private List<VLogic> _dirveList = new List<VLogic>();

        /// <summary>
        /// True after any add or remove; the next pass copies _dirveList into the snapshot and
        /// clears the flag.
        /// </summary>
        private bool _updateListDirty = true;
        /// <summary>
        /// Snapshot iterated by the passes, so changes made to _dirveList while a pass runs do not
        /// shift its indices.
        /// </summary>
        private List<VLogic> _updateDirveList = new List<VLogic>();
        /// <summary>
        /// Logic removed since the current pass started, which the passes skip. It is cleared at
        /// the start of each pass that has a non-empty snapshot.
        /// </summary>
        private List<VLogic> _removedList = new List<VLogic>();

        /// <summary>
        /// 逻辑的具体驱动，每帧被调用一次
        /// 驱动子级对象
        /// </summary>
        public virtual void DoUpdate()
        {
            if (_dirveList.Count != 0)
            {
                if (_updateListDirty)
                {
                    _updateDirveList.Clear();

                    _tempIndex = 0;
                    _tempCount = _dirveList.Count;
                    while (_tempIndex < _tempCount)
                    {
                        _updateDirveList.Add(_dirveList[_tempIndex]);
                        ++_tempIndex;
                    }
                    _updateListDirty = false;
                }

                if (_updateDirveList.Count != 0)
                {
                    if (_removedList.Count != 0)
                    {
                        _removedList.Clear();
                    }

                    _tempIndex = 0;
                    _tempCount = _updateDirveList.Count;
                    while (_tempIndex < _tempCount)
                    {
                        _tempLogic = _updateDirveList[_tempIndex];
                        // An entry removed during this pass, for example by a sibling's update, is
                        // skipped even though the snapshot still holds it.
                        if (_removedList.Count != 0 && _removedList.Contains(_tempLogic))
                        {
                            ++_tempIndex;
                            continue;
                        }

                        if (null != _tempLogic && !_tempLogic.isDestroyed)
                        {
                            _tempLogic.DoUpdate();
                        }
                        else
                        {
                            // This pass alone drops null or destroyed entries from the snapshot,
                            // and stepping back index and count keeps the next entry from being
                            // skipped. For example, with [A, B(destroyed), C], B is removed at
                            // index 1 and C is then read at index 1.
                            _updateDirveList.Remove(_tempLogic);
                            --_tempIndex;
                            --_tempCount;
                        }
                        ++_tempIndex;
                    }
                }
            }
        }

        /// <summary>
        /// 每帧物理计算
        /// </summary>
        public virtual void DoFixedUpdate()
        {
            if (_dirveList.Count != 0)
            {
                if (_updateListDirty)
                {
                    _updateDirveList.Clear();

                    _tempIndex = 0;
                    _tempCount = _dirveList.Count;
                    while (_tempIndex < _tempCount)
                    {
                        _updateDirveList.Add(_dirveList[_tempIndex]);
                        ++_tempIndex;
                    }
                    _updateListDirty = false;
                }

                if (_updateDirveList.Count != 0)
                {
                    if (_removedList.Count != 0)
                    {
                        _removedList.Clear();
                    }

                    _tempIndex = 0;
                    _tempCount = _updateDirveList.Count;
                    while (_tempIndex < _tempCount)
                    {
                        _tempLogic = _updateDirveList[_tempIndex];
                        if (_removedList.Count != 0 && _removedList.Contains(_tempLogic))
                        {
                            ++_tempIndex;
                            continue;
                        }

                        // The fixed, late and OnGUI passes skip dead entries but leave them in the
                        // snapshot.
                        if (null != _tempLogic && !_tempLogic.isDestroyed)
                        {
                            _tempLogic.DoFixedUpdate();
                        }
                        ++_tempIndex;
                    }
                }
            }
        }
        /// <summary>
        /// 延时驱动
        /// </summary>
        public virtual void DoLateUpdate()
        {
            if (_dirveList.Count != 0)
            {
                if (_updateListDirty)
                {
                    _updateDirveList.Clear();

                    _tempIndex = 0;
                    _tempCount = _dirveList.Count;
                    while (_tempIndex < _tempCount)
                    {
                        _updateDirveList.Add(_dirveList[_tempIndex]);
                        ++_tempIndex;
                    }
                    _updateListDirty = false;
                }

                if (_updateDirveList.Count != 0)
                {
                    if (_removedList.Count != 0)
                    {
                        _removedList.Clear();
                    }

                    _tempIndex = 0;
                    _tempCount = _updateDirveList.Count;
                    while (_tempIndex < _tempCount)
                    {
                        _tempLogic = _updateDirveList[_tempIndex];
                        if (_removedList.Count != 0 && _removedList.Contains(_tempLogic))
                        {
                            ++_tempIndex;
                            continue;
                        }

                        if (null != _tempLogic && !_tempLogic.isDestroyed)
                        {
                            _tempLogic.DoLateUpdate();
                        }
                        ++_tempIndex;
                    }
                }
            }
        }
        public virtual void DoOnGUI()
        {
            if (_dirveList.Count != 0)
            {
                if (_updateListDirty)
                {
                    _updateDirveList.Clear();

                    _tempIndex = 0;
                    _tempCount = _dirveList.Count;
                    while (_tempIndex < _tempCount)
                    {
                        _updateDirveList.Add(_dirveList[_tempIndex]);
                        ++_tempIndex;
                    }
                    _updateListDirty = false;
                }

                if (_updateDirveList.Count != 0)
                {
                    if (_removedList.Count != 0)
                    {
                        _removedList.Clear();
                    }

                    _tempIndex = 0;
                    _tempCount = _updateDirveList.Count;
                    while (_tempIndex < _tempCount)
                    {
                        _tempLogic = _updateDirveList[_tempIndex];
                        if (_removedList.Count != 0 && _removedList.Contains(_tempLogic))
                        {
                            ++_tempIndex;
                            continue;
                        }

                        if (null != _tempLogic && !_tempLogic.isDestroyed)
                        {
                            _tempLogic.DoOnGUI();
                        }
                        ++_tempIndex;
                    }
                }
            }
        }

        /// <summary>
        /// 子级释放在父级释放之前
        /// </summary>
        public virtual void DoDestroy()
        {
            // A second call only logs an error, so children are not destroyed twice through this
            // path.
            if (!_isDestroyed)
            {
                if (_dirveList.Count != 0)
                {
                    _tempIndex = 0;
                    _tempCount = _dirveList.Count;
                    while (_tempIndex < _tempCount)
                    {
                        _tempLogic = _dirveList[_tempIndex];
                        if (null != _tempLogic && !_tempLogic.isDestroyed)
                        {
                            _tempLogic.DoDestroy();
                        }
                        ++_tempIndex;
                    }
                    // Both lists are emptied after the children are destroyed, and the flag is set
                    // last.
                    _dirveList.Clear();
                    _updateDirveList.Clear();
                }
                _isDestroyed = true;
            }
            else
            {
                Debug.LogError("对象已经被释放过了！");
            }
        }

        /// <summary>
        /// Loop state kept in fields and shared by every pass of this instance.
        /// </summary>
        private int _tempIndex;
        private int _tempCount;

        private VLogic _tempLogic;

        /// <summary>
        /// 逻辑驱动列表
        /// </summary>
        public List<VLogic> dirveList
        {
            get
            {
                return _dirveList;
            }
        }

        /// <summary>
        /// 添加驱动对象
        /// </summary>
        public bool AddToDirveList(VLogic logic)
        {
            // Duplicates and destroyed logic are refused with false. A successful add marks the
            // snapshot for rebuilding.
            if (!_dirveList.Contains(logic) && !logic.isDestroyed)
            {
                _dirveList.Add(logic);
                _updateListDirty = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 从当前逻辑驱动列表移除某些逻辑对象
        /// </summary>
        /// <param name="logicList">逻辑对象列表</param>
        /// <param name="except">是否除此列表外都remove</param>
        /// <param name="destroy">是否自动释放已经交给remove的对象</param>
        /// <returns>如果存在于当前驱动列表并且移除成功，则返回true；否则返回false</returns>
        public bool RemoveFromDirveList(VLogic[] logicList, bool except = false, bool destroy = true)
        {
            // The result is true whenever at least one logic is processed, whether or not it was
            // in the drive list.
            bool result = false;

            List<VLogic> _tempRemoveList = new List<VLogic>();
            // With except, the removal set is the whole drive list minus the given logic; for
            // example, list [A, B, C] with [B] removes A and C. Without except, the given array is
            // used as it is.
            if (except)
            {
                _tempRemoveList.AddRange(_dirveList);
                if (null != logicList)
                {
                    for (int index = 0, count = logicList.Length; index < count; ++index)
                    {
                        if (_tempRemoveList.Contains(logicList[index]))
                        {
                            _tempRemoveList.Remove(logicList[index]);
                        }
                        else
                        {
                            Debug.LogWarning("不在驱动列表的对象无法移除！");
                        }
                    }
                }
            }
            else
            {
                _tempRemoveList.AddRange(logicList);
            }

            while (_tempRemoveList.Count != 0)
            {
                // Each logic is destroyed before it leaves the list, and each removed logic is
                // added to _removedList so that a running pass skips it.
                if (destroy && !_tempRemoveList[0].isDestroyed)
                {
                    _tempRemoveList[0].DoDestroy();
                }
                _dirveList.Remove(_tempRemoveList[0]);
                _removedList.Add(_tempRemoveList[0]);
                _tempRemoveList.RemoveAt(0);
                result = true;

                _updateListDirty = true;
            }
            return result;
        }
        #endregion
    }
}
