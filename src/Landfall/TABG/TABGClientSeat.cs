namespace Landfall.TABG
{
	/// <summary>
	/// One seat of a network car.
	/// </summary>
	public class TABGClientSeat
	{
		public bool DriverSeat { get; private set; }
		public Seat SeatReference { get; private set; }

		public TABGClientSeat(bool driverSeat, Seat seatReference)
		{
			DriverSeat = driverSeat;
			SeatReference = seatReference;
		}
	}
}
