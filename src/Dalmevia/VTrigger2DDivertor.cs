using System;
using UnityEngine;

namespace Dalmevia
{
	/// <summary>
	/// 触发传送门2D
	/// </summary>
	public class VTrigger2DDivertor : MonoBehaviour
	{
		/// <summary>
		/// Raises the trigger enter2 d event.
		/// </summary>
		public event Action<Collider2D> onTriggerEnter2D;

		/// <summary>
		/// Raises the trigger stay2 d event.
		/// </summary>
		public event Action<Collider2D> onTriggerStay2D;

		/// <summary>
		/// Raises the trigger exit2 d event.
		/// </summary>
		public event Action<Collider2D> onTriggerExit2D;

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
		/// Either reference stays null if the component is missing.
		/// </summary>
		private void Awake()
		{
			this._rigidbody = base.GetComponent<Rigidbody2D>();
			this._collider = base.GetComponent<Collider2D>();
		}

		private void OnTriggerEnter2D(Collider2D c)
		{
			// Nothing happens without subscribers.
			if (this.onTriggerEnter2D != null)
			{
				this.onTriggerEnter2D(c);
			}
		}

		private void OnTriggerStay2D(Collider2D c)
		{
			if (this.onTriggerStay2D != null)
			{
				this.onTriggerStay2D(c);
			}
		}

		private void OnTriggerExit2D(Collider2D c)
		{
			if (this.onTriggerExit2D != null)
			{
				this.onTriggerExit2D(c);
			}
		}
	}
}
