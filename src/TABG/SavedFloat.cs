namespace TABG
{
	/// <summary>
	/// A float stored by name on a player (Player.SaveFloat / LoadFloat).
	/// </summary>
	public class SavedFloat
	{
		public string floatName;

		public float value;

		public SavedFloat(string floatName, float value)
		{
			this.floatName = floatName;
			this.value = value;
		}
	}
}
