// Stand-in for the engine (UnityEngine), headless: Collider, BoxCollider, Collision and ContactPoint.
using System;

namespace UnityEngine
{
	/// <summary>A shape that rays and other colliders can touch. Every shape here is an oriented box in world space.</summary>
	public abstract class Collider : Component
	{
		private bool m_Enabled = true;

		private bool m_IsTrigger;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_IsTrigger; }
			set { m_IsTrigger = value; }
		}

		/// <summary>The Rigidbody on this object or the nearest parent, or null.</summary>
		public Rigidbody attachedRigidbody
		{
			get { return gameObject.GetComponentInParent<Rigidbody>(true); }
		}

		/// <summary>The world box's axis-aligned bounds.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 center;
				Quaternion rotation;
				Vector3 half;
				GetWorldBox(out center, out rotation, out half);
				Vector3 ax = rotation * new Vector3(half.x, 0f, 0f);
				Vector3 ay = rotation * new Vector3(0f, half.y, 0f);
				Vector3 az = rotation * new Vector3(0f, 0f, half.z);
				Vector3 extents = new Vector3(
					Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
					Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
					Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
				return new Bounds(center, extents * 2f);
			}
		}

		/// <summary>True when this collider takes part in the simulation: enabled, on an active object.</summary>
		internal bool Live
		{
			get { return m_Enabled && gameObject.activeInHierarchy; }
		}

		/// <summary>The world box: its centre, its rotation and half its size along its own axes.</summary>
		internal abstract void GetWorldBox(out Vector3 center, out Quaternion rotation, out Vector3 halfExtents);
	}

	/// <summary>A box of <see cref="size"/> around <see cref="center"/> in the object's local space (so scaled by it).</summary>
	public class BoxCollider : Collider
	{
		private Vector3 m_Center = Vector3.zero;

		private Vector3 m_Size = Vector3.one;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		internal override void GetWorldBox(out Vector3 center, out Quaternion rotation, out Vector3 halfExtents)
		{
			Transform t = transform;
			Vector3 scale = t.lossyScale;
			rotation = t.rotation;
			center = t.position + rotation * Vector3.Scale(scale, m_Center);
			Vector3 s = Vector3.Scale(scale, m_Size);
			halfExtents = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f;
		}
	}

	/// <summary>What OnCollisionEnter / OnCollisionStay receive: the other side of the touch.</summary>
	public class Collision
	{
		private Collider m_Collider;

		private Rigidbody m_Rigidbody;

		internal Collision(Collider other)
		{
			m_Collider = other;
			m_Rigidbody = other.attachedRigidbody;
		}

		/// <summary>The other side's Rigidbody if it has one, else its collider.</summary>
		public Component other
		{
			get
			{
				if (m_Rigidbody != null)
				{
					return m_Rigidbody;
				}
				return m_Collider;
			}
		}

		/// <summary>The other Rigidbody's object if there is one, else the other collider's object.</summary>
		public GameObject gameObject { get { return other.gameObject; } }

		public Transform transform { get { return other.transform; } }
	}
}
