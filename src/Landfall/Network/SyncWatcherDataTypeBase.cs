namespace Landfall.Network
{
	/// <summary>
	/// A typed value packed for a projectile sync payload.
	/// </summary>
	public abstract class SyncWatcherDataTypeBase
	{
		protected SyncProjectileDataType DataType { get; private set; }

		protected SyncWatcherDataTypeBase(SyncProjectileDataType type)
		{
			DataType = type;
		}

		public abstract byte[] GetPackedData();
	}
}
