using UnityEngine;

namespace Landfall.Network
{
	/// <summary>
	/// Names a player's rigidbody on the network: the player's index and the rig's index within
	/// the body. Both are single bytes, as the sync payloads write them.
	/// </summary>
	public class RigidBodyIndex : MonoBehaviour
	{
		public byte Player;
		public byte Index;
	}
}
