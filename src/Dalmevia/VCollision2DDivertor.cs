using System;
using UnityEngine;

namespace Dalmevia
{
	/// <summary>
	/// 碰撞传送门2D
	/// </summary>
	public class VCollision2DDivertor : MonoBehaviour
	{
		/// <summary>
		/// Called when this instance enter collider2 d.
		/// </summary>
		public event Action<Collision2D> onCollisionEnter2D;

		/// <summary>
		/// Called when this instance stay collider2 d.
		/// </summary>
		public event Action<Collision2D> onCollisionStay2D;

		/// <summary>
		/// Called when this instance exit collider2 d.
		/// </summary>
		public event Action<Collision2D> onCollisionExit2D;

		/// <summary>
		/// The rigidbody.
		/// </summary>
		private Rigidbody2D _rigidbody;

		/// <summary>
		/// The collider.
		/// </summary>
		private Collider2D _collider;

		/// <summary>
		/// Gets the rigidbody.
		/// </summary>
		/// <value>The rigidbody.</value>
		public Rigidbody2D rigidbody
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
		public Collider2D collider
		{
			get
			{
				return this._collider;
			}
		}

		/// <summary>
		/// Either reference stays null if the object lacks that component.
		/// </summary>
		private void Awake()
		{
			this._rigidbody = base.GetComponent<Rigidbody2D>();
			this._collider = base.GetComponent<Collider2D>();
		}

		private void OnCollisionEnter2D(Collision2D c)
		{
			// Events with no subscribers are skipped, so the callback does nothing.
			if (this.onCollisionEnter2D != null)
			{
				this.onCollisionEnter2D(c);
			}
		}

		private void OnCollisionStay2D(Collision2D c)
		{
			if (this.onCollisionStay2D != null)
			{
				this.onCollisionStay2D(c);
			}
		}

		private void OnCollisionExit2D(Collision2D c)
		{
			if (this.onCollisionExit2D != null)
			{
				this.onCollisionExit2D(c);
			}
		}
	}
}
