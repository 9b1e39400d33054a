using Landfall.Network;

/// <summary>
/// Who caused a hit, by player index.
/// </summary>
public class InternalNetworkOwner
{
	public byte OwnerID { get; private set; }

	public InternalNetworkOwner(byte ownerID)
	{
		OwnerID = ownerID;
	}

	/// <summary>
	/// True when the owner is the local player. The local index is read from the match handler
	/// each time, because a respawn can give the local player a new index.
	/// </summary>
	public bool IsMine()
	{
		PhotonServerHandler handler = PhotonServerHandler.instance;
		if (handler == null || handler.LocalPlayer == null)
		{
			return false;
		}
		return OwnerID == handler.LocalPlayer.PlayerIndex;
	}
}
