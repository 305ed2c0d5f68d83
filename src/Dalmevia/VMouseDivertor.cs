using System;
using UnityEngine;

namespace Dalmevia
{
	/// <summary>
	/// 鼠标事件传送门
	/// </summary>
	public class VMouseDivertor : MonoBehaviour
	{
		/// <summary>
		/// Raises the mouse enter event.
		/// </summary>
		public event Action<Transform> onMouseEnter;

		/// <summary>
		/// Raises the mouse over.
		/// </summary>
		public event Action<Transform> onMouseOver;

		/// <summary>
		/// Raises the mouse exit event.
		/// </summary>
		public event Action<Transform> onMouseExit;

		/// <summary>
		/// Raises the mouse enter event.
		/// </summary>
		private void OnMouseEnter()
		{
			if (this.onMouseEnter != null)
			{
				// The transform is passed so one handler can tell apart several objects.
				this.onMouseEnter(base.transform);
			}
		}

		/// <summary>
		/// Raises the mouse over.
		/// </summary>
		private void OnMouseOver()
		{
			if (this.onMouseOver != null)
			{
				this.onMouseOver(base.transform);
			}
		}

		/// <summary>
		/// Raises the mouse exit event.
		/// </summary>
		private void OnMouseExit()
		{
			if (this.onMouseExit != null)
			{
				this.onMouseExit(base.transform);
			}
		}
	}
}
