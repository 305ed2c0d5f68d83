/*
 * Forwards Unity's 3D collision callbacks on this GameObject to C# events, passing this component
 * along with the Collision so one handler can serve several divertors and tell which one fired.
 * Awake caches the Rigidbody and Collider on the same GameObject; GetComponent leaves either one
 * null if it is absent.
 */
using System;
using UnityEngine;

namespace Dalmevia
{
	/// <summary>
	/// 碰撞传送门3D
	/// </summary>
	public class VCollision3DDivertor : MonoBehaviour
	{
		/// <summary>
		/// 事件定义
		/// </summary>
		public event Action<VCollision3DDivertor, Collision> onCollision3DEnter;
		public event Action<VCollision3DDivertor, Collision> onCollision3DStay;
		public event Action<VCollision3DDivertor, Collision> onCollision3DExit;

		/// <summary>刚体组件</summary>
		private Rigidbody _rigidbody;
		/// <summary>碰撞组件</summary>
		private Collider _collider;

		/// <summary>刚体接口</summary>
		public Rigidbody rigidbody
		{
			get
			{
				return this._rigidbody;
			}
		}

		/// <summary>碰撞接口</summary>
		public Collider collider
		{
			get
			{
				return this._collider;
			}
		}

		private void Awake()
		{
			this._rigidbody = base.GetComponent<Rigidbody>();
			this._collider = base.GetComponent<Collider>();
		}
		private void OnCollisionEnter(Collision c)
		{
			// With no subscribers the callback is simply dropped; the null check avoids invoking
			// an empty delegate.
			if (this.onCollision3DEnter != null)
			{
				this.onCollision3DEnter( this , c);
			}
		}
		private void OnCollisionStay(Collision c)
		{
			if (this.onCollision3DStay != null)
			{
				this.onCollision3DStay( this , c);
			}
		}
		private void OnCollisionExit(Collision c)
		{
			if (this.onCollision3DExit != null)
			{
				this.onCollision3DExit( this , c);
			}
		}
	}
}
