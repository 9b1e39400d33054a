// Stand-in for the engine (UnityEngine), headless: joints as data (nothing is held together or broken).
namespace UnityEngine
{
	public enum ConfigurableJointMotion
	{
		Locked = 0,
		Free = 2
	}

	public class Joint : Component
	{
		private Rigidbody m_ConnectedBody;

		private float m_BreakForce = float.PositiveInfinity;

		private float m_BreakTorque = float.PositiveInfinity;

		/// <summary>The body this joint holds on to; null holds on to the world.</summary>
		public Rigidbody connectedBody
		{
			get { return m_ConnectedBody; }
			set { m_ConnectedBody = value; }
		}

		public float breakForce
		{
			get { return m_BreakForce; }
			set { m_BreakForce = value; }
		}

		public float breakTorque
		{
			get { return m_BreakTorque; }
			set { m_BreakTorque = value; }
		}
	}

	public class ConfigurableJoint : Joint
	{
		private ConfigurableJointMotion m_XMotion = ConfigurableJointMotion.Free;

		private ConfigurableJointMotion m_YMotion = ConfigurableJointMotion.Free;

		private ConfigurableJointMotion m_ZMotion = ConfigurableJointMotion.Free;

		public ConfigurableJointMotion xMotion
		{
			get { return m_XMotion; }
			set { m_XMotion = value; }
		}

		public ConfigurableJointMotion yMotion
		{
			get { return m_YMotion; }
			set { m_YMotion = value; }
		}

		public ConfigurableJointMotion zMotion
		{
			get { return m_ZMotion; }
			set { m_ZMotion = value; }
		}
	}
}
