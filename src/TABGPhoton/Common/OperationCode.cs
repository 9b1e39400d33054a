namespace TABGPhoton.Common
{
	/// <summary>
	/// Photon operation codes the client names.
	/// </summary>
	public enum OperationCode : byte
	{
		Authenticate = 230,
		// Photon's interest-group change; parameter 239 holds the groups to remove, 238 those to add.
		ChangeGroup = 248
	}
}
