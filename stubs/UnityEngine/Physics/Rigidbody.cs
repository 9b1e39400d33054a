// Stand-in for the engine (UnityEngine), headless: Rigidbody (a body moved by Physics.Simulate each fixed step) and ForceMode.
using System;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	/// <summary>
	/// A point mass with a spin. Forces change the velocity at once (Force and Acceleration by one fixed step's worth);
	/// Physics.Simulate adds gravity and drag and moves the transform. Torques treat the inertia as the mass.
	/// </summary>
	public class Rigidbody : Component
	{
		private float m_Mass = 1f;

		// The engine's default angular drag (drag defaults to 0).
		private const float AngularDrag = 0.05f;

		private bool m_UseGravity = true;

		private bool m_IsKinematic;

		private Vector3 m_Velocity;

		private Vector3 m_AngularVelocity;

		public float mass
		{
			get { return m_Mass; }
			set { m_Mass = Math.Max(value, 1e-7f); }
		}

		public bool useGravity
		{
			get { return m_UseGravity; }
			set { m_UseGravity = value; }
		}

		public bool isKinematic
		{
			get { return m_IsKinematic; }
			set { m_IsKinematic = value; }
		}

		public Vector3 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		/// <summary>Radians per second around the world axis.</summary>
		public Vector3 angularVelocity
		{
			get { return m_AngularVelocity; }
			set { m_AngularVelocity = value; }
		}

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		private Vector3 Change(Vector3 amount, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force:
					return amount / m_Mass * Time.fixedDeltaTime;
				case ForceMode.Acceleration:
					return amount * Time.fixedDeltaTime;
				case ForceMode.Impulse:
					return amount / m_Mass;
				default:
					return amount;
			}
		}

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		/// <summary>Changes the velocity now; a kinematic body ignores forces.</summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (!m_IsKinematic)
			{
				m_Velocity += Change(force, mode);
			}
		}

		public void AddTorque(Vector3 torque)
		{
			AddTorque(torque, ForceMode.Force);
		}

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (!m_IsKinematic)
			{
				m_AngularVelocity += Change(torque, mode);
			}
		}

		/// <summary>
		/// One fixed step: gravity and drag change the velocities; gives the new world pose (from the pose before the
		/// step) that Physics.Simulate then writes to the transform. False for a kinematic body.
		/// </summary>
		internal bool Step(float step, Vector3 gravity, out Vector3 position, out Quaternion rotation)
		{
			Transform t = transform;
			position = t.position;
			rotation = t.rotation;
			if (m_IsKinematic)
			{
				return false;
			}
			if (m_UseGravity)
			{
				m_Velocity += gravity * step;
			}
			m_AngularVelocity *= Mathf.Clamp01(1f - AngularDrag * step);
			position += m_Velocity * step;
			float spin = m_AngularVelocity.magnitude;
			if (spin > 1e-9f)
			{
				rotation = Quaternion.AngleAxis(spin * step * Mathf.Rad2Deg, m_AngularVelocity / spin) * rotation;
			}
			return true;
		}
	}
}
