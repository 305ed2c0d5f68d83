using UnityEngine;

namespace Dalmevia
{
	/// <summary>
	/// 消息句柄,要处理的消息的filter要声明这个
	/// </summary>
	public class VMsgHandle : VLogic
	{
	}
}
