using System;
using UnityEngine;

namespace Dalmevia
{
	/// <summary>
	/// 触发传送门3D
	/// </summary>
	public class VTrigger3DDivertor : MonoBehaviour
	{
		/// <summary>
		/// 事件定义
		/// </summary>
		public event Action<Collider> onTrigger3DEnter;
		public event Action<Collider> onTrigger3DStay;
		public event Action<Collider> onTrigger3DExit;

		/// <summary>
		/// The rigidbody.
		/// </summary>
		private Rigidbody _rigidbody;

		/// <summary>
		/// The collider.
		/// </summary>
		private Collider _collider;

		/// <summary>
		/// Gets the rigidbody.
		/// </summary>
		/// <value>The rigidbody.</value>
		public Rigidbody rigidbody
		{
			get
			{
				return this._rigidbody;
			}
		}

		/// <summary>
		/// Gets the collider.
		/// </summary>
		/// <value>The collider.</value>
		public Collider collider
		{
			get
			{
				return this._collider;
			}
		}

		/// <summary>
		/// Either reference stays null if the component is missing.
		/// </summary>
		private void Awake()
		{
			this._rigidbody = base.GetComponent<Rigidbody>();
			this._collider = base.GetComponent<Collider>();
		}
		private void OnTriggerEnter(Collider c)
		{
			// Nothing happens without subscribers.
			if (this.onTrigger3DEnter != null)
			{
				this.onTrigger3DEnter(c);
			}
		}
		private void OnTriggerStay(Collider c)
		{
			if (this.onTrigger3DStay != null)
			{
				this.onTrigger3DStay(c);
			}
		}
		private void OnTriggerExit(Collider c)
		{
			if (this.onTrigger3DExit != null)
			{
				this.onTrigger3DExit(c);
			}
		}
	}
}
