/*
 * Module whose logics, once the base AddLogic accepts them, are also passed to AddToDirveList, and
 * whose lookups return them as VMsgHandle.
 */
using UnityEngine;

namespace Dalmevia
{
	/// <summary>
	/// 消息句柄模块
	/// </summary>
	public class VMsgHandleModule : VModule
	{
		protected override bool AddLogic(VLogic logic , bool replaceParent = true )
		{
			if ( base.AddLogic( logic , replaceParent ) )
			{
				AddToDirveList(logic);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// 获取消息处理句柄
		/// </summary>
		public T GetMsgHandle<T>() where T : VMsgHandle, new()
		{
			return GetLogic<T>();
		}
		public VMsgHandle GetMsgHandle(System.Type t)
		{
			// The as-cast gives null when the found logic is not a VMsgHandle.
			return GetLogic(t) as VMsgHandle;
		}

	}
}
