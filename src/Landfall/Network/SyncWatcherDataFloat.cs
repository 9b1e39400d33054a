/*
 * Holds a float tagged as Float, packed once into four bytes for sync.
 */
using System;
using UnityEngine;

namespace Landfall.Network
{
	public class SyncWatcherDataFloat : SyncWatcherDataTypeBase
	{
		private byte[] m_Data;

		public SyncWatcherDataFloat(float val)
			: base(SyncProjectileDataType.Float)
		{
			// BitConverter writes the bytes in the host machine's byte order.
			m_Data = BitConverter.GetBytes(val);
		}

		public override byte[] GetPackedData()
		{
			return m_Data;
		}
	}
}
