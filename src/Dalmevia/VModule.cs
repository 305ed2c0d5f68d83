/*
 * Module that registers logic objects by concrete type, keeping a type list, a type-to-instances
 * map and a flat list of all instances in step. Adding can first remove the instances of a
 * registered base type, so a derived logic replaces its parent. Lookups by type fall back to the
 * first registered subtype. Registration does not add logic to the drive list, but removals also
 * take the logic out of it. DoDestroy destroys every registered logic before the base destroy.
 */
namespace Dalmevia
{
    using UnityEngine;

    using System;
    using System.Collections.Generic;

    public abstract class VModule : VLogic
    {
        /// <summary>
        /// Registered concrete types in insertion order. Removal drops a type once its last
        /// instance is gone.
        /// </summary>
        private List<Type> _logicTypeList = new List<Type>();
        private Dictionary<Type, List<VLogic>> _type2LogicListDict = new Dictionary<Type, List<VLogic>>();

        private List<VLogic> _allLogicList = new List<VLogic>();

        public VModule()
        {

        }
        public virtual void Initialize()
        {

        }
        public override void DoDestroy()
        {
            // Each logic is destroyed unless it already is. If the module is already destroyed,
            // only the base call runs, and it logs its error.
            if (!isDestroyed)
            {
                while (_allLogicList.Count != 0)
                {
                    if (!_allLogicList[0].isDestroyed)
                    {
                        _allLogicList[0].DoDestroy();
                    }
                    _allLogicList.RemoveAt(0);
                }
                _logicTypeList.Clear();
                _type2LogicListDict.Clear();
            }
            base.DoDestroy();
        }

        /// <summary>
        /// 返回管理的逻辑类型列表
        /// </summary>
        /// <value>向子类开放</value>
        protected List<Type> logicTypeList
        {
            get
            {
                return _logicTypeList;
            }
        }

        /// <summary>
        /// logic类型 对应内部逻辑对象列表 的词典
        /// </summary>
        /// <value>向子类开放</value>
        protected Dictionary<Type, List<VLogic>> type2LogicListDict
        {
            get
            {
                return _type2LogicListDict;
            }
        }

        /// <summary>
        /// 内部以管理的所有逻辑列表
        /// </summary>
        public List<VLogic> allLogicList
        {
            get
            {
                return _allLogicList;
            }
        }

        /// <summary>
        /// 添加一个逻辑
        /// </summary>
        /// <param name="logic">添加的逻辑对象</param>
        /// <param name="replaceParent">是否会替换掉相同父类的LOGIC</param>
        /// <returns></returns>
        protected virtual bool AddLogic(VLogic logic, bool replaceParent = true)
        {
            if (null != logic)
            {
                Type type = logic.GetType();
                // Only the first registered type that the new type derives from is replaced, and
                // all of its instances are destroyed. For example, with A registered, adding B
                // derived from A removes every A.
                if (replaceParent)//检查父类类型
                {
                    Type parentType = null;
                    for (int index = 0, count = _logicTypeList.Count; index < count; ++index)
                    {
                        if (type.IsSubclassOf(_logicTypeList[index]))
                        {
                            parentType = _logicTypeList[index];

                            Debug.Log(parentType + " 被 " + type + " 替换!");
                            break;
                        }
                    }

                    if (null != parentType)
                    {
                        RemoveOneLogic(parentType);
                    }
                }
                if (!_logicTypeList.Contains(type))
                {
                    _logicTypeList.Add(type);
                }
                if (!_type2LogicListDict.ContainsKey(type))
                {
                    _type2LogicListDict.Add(type, new List<VLogic>());
                }
                // Adding the same instance again returns false and changes nothing.
                if (!_type2LogicListDict[type].Contains(logic))
                {
                    _type2LogicListDict[type].Add(logic);
                    _allLogicList.Add(logic);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 通过泛型的方式获取一个管理对象
        /// 备注:对象必须是先于获取时添加的对象！
        /// </summary>
        /// <typeparam name="T">获取的对象类型</typeparam>
        /// <returns>逻辑对象</returns>
        protected T GetLogic<T>() where T : VLogic
        {
            return GetLogic(typeof(T)) as T;
        }

        /// <summary>
        /// 通过特定的类型获取一个管理对象
        /// 备注:对象必须是先于获取时添加的对象！
        /// </summary>
        /// <param name="t">获取对象的类型</param>
        /// <returns>逻辑对象</returns>
        protected VLogic GetLogic(Type t)
        {
            // Looks for the exact type first, else the first registered type derived from t in
            // insertion order. The first instance of that type is returned, or null if none is
            // found.
            Type targetT = null;
            if (_logicTypeList.Contains(t))
            {
                targetT = t;
            }
            else
            {
                for (int index = 0, count = _logicTypeList.Count; index < count; ++index)
                {
                    if (_logicTypeList[index].IsSubclassOf(t))
                    {
                        targetT = _logicTypeList[index];
                        break;
                    }
                }
            }


            // A map entry exists for every listed type, so the indexer does not throw here.
            if (null != targetT && _type2LogicListDict[targetT].Count != 0)
            {
                return _type2LogicListDict[targetT][0];
            }
            return null;
        }

        /// <summary>
        /// 除移对象
        /// </summary>
        /// <param name="logic">移除的逻辑对象</param>
        /// <param name="destroy">移除后是否释放对象</param>
        protected virtual void RemoveOneLogic(VLogic logic, bool destroy = true)
        {
            // Acts only when this exact instance is registered under its concrete type; the type
            // is dropped once its last instance goes.
            if (null != logic)
            {
                Type type = logic.GetType();
                if (_logicTypeList.Contains(type) && _type2LogicListDict[type].Contains(logic))
                {
                    _type2LogicListDict[type].Remove(logic);
                    _allLogicList.Remove(logic);
                    if (_type2LogicListDict[type].Count == 0)
                    {
                        _type2LogicListDict.Remove(type);
                        _logicTypeList.Remove(type);
                    }
                    // The logic is taken out of the drive list without destroy, so that any
                    // requested destroy happens once below.
                    RemoveFromDirveList(new VLogic[] { logic }, false, false);
                    if (destroy && !logic.isDestroyed)
                    {
                        logic.DoDestroy();
                    }
                }
            }

        }
        /// <summary>
        /// 通过特定的类型，除移对象
        /// </summary>
        /// <param name="targetType">移除对象的逻辑类型</param>
        /// <param name="destroy">移除后是否需要释放对象</param>
        protected virtual void RemoveOneLogic(Type targetType, bool destroy = true)
        {
            if (null != targetType && _logicTypeList.Contains(targetType))
            {
                // The array is copied before the loop empties the list, so the drive-list removal
                // still sees every instance.
                VLogic[] removedLogicArray = _type2LogicListDict[targetType].ToArray();
                while (_type2LogicListDict[targetType].Count != 0)
                {
                    VLogic logic = _type2LogicListDict[targetType][0];
                    _allLogicList.Remove(logic);
                    _type2LogicListDict[targetType].RemoveAt(0);
                    if (destroy && !logic.isDestroyed)
                    {
                        logic.DoDestroy();
                    }
                }
                RemoveFromDirveList(removedLogicArray, false, false);

                _type2LogicListDict.Remove(targetType);
                _logicTypeList.Remove(targetType);
            }
        }

        /// <summary>
        /// 通过泛型的方式添加一个管理对象
        /// </summary>
        /// <typeparam name="T">获取的对象类型</typeparam>
        /// <returns></returns>
        protected virtual bool AddLogic<T>(bool replaceParentInstance = true) where T : VLogic, new()
        {
            // Creates the logic with its parameterless constructor and registers it the same way
            // AddLogic does.
            return AddLogic(new T(), replaceParentInstance);
        }

    }
}
