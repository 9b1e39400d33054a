namespace Landfall.Network
{
	/// <summary>
	/// A weapon lying on the map, known to the server by its unique identifier.
	/// </summary>
	public class NetworkGun
	{
		public int UniqueIdentifier { get; private set; }
		public Pickup PickUpGun { get; private set; }

		public NetworkGun(int uniqueIdentifier, Pickup pickUpGun)
		{
			UniqueIdentifier = uniqueIdentifier;
			PickUpGun = pickUpGun;
		}
	}
}
