namespace Fenrivel.BALE.Data
{
	/// <summary>
	/// The kind of rider; Online.cs names it EBikeType. No value is read anywhere.
	/// </summary>
	public enum EPlayerType
	{
	}
}
