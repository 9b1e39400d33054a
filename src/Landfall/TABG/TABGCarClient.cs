using System.Collections.Generic;
using UnityEngine;

namespace Landfall.TABG
{
	/// <summary>
	/// What the client knows of one car. The car object can be destroyed and made again; the client
	/// stays.
	/// </summary>
	public class TABGCarClient
	{
		private readonly List<TABGClientSeat> m_Seats = new List<TABGClientSeat>();

		public int CarIndex { get; private set; }
		/// <summary>
		/// The car object; Unity-null once it is destroyed.
		/// </summary>
		public Car CarReference { get; private set; }
		public float Health { get; private set; }
		/// <summary>
		/// Where the car was last placed, for making its object again.
		/// </summary>
		public Vector3 Position { get; private set; }
		public Quaternion Rotation { get; private set; }

		public int NumberOfSeats
		{
			get
			{
				return m_Seats.Count;
			}
		}

		public TABGCarClient(int carIndex)
		{
			CarIndex = carIndex;
			Rotation = Quaternion.identity;
		}

		public TABGClientSeat GetSeat(int seatIndex)
		{
			return m_Seats[seatIndex];
		}

		/// <summary>
		/// Binds the car object. Its Seat components, in child order, are the seats; the first is
		/// the driver's.
		/// </summary>
		public void UpdateObject(Car car)
		{
			CarReference = car;
			m_Seats.Clear();
			Seat[] seats = car.GetComponentsInChildren<Seat>(true);
			for (int i = 0; i < seats.Length; i++)
			{
				m_Seats.Add(new TABGClientSeat(i == 0, seats[i]));
			}
		}

		public void UpdateHealth(float health)
		{
			Health = health;
		}

		public void UpdatePlacement(Vector3 position, Quaternion rotation)
		{
			Position = position;
			Rotation = rotation;
			if (CarReference != null)
			{
				CarReference.transform.position = position;
				CarReference.transform.rotation = rotation;
			}
		}
	}
}
