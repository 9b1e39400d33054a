namespace Photon.Include
{
	public static class ByteExtensions
	{
		/// <summary>
		/// True when bit number 'bit' (0 = lowest) is set, e.g. bit 7 of 0x80.
		/// </summary>
		public static bool IsBitSet(this byte value, int bit)
		{
			return (value & (1 << bit)) != 0;
		}
	}
}
