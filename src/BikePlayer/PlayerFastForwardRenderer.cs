namespace Fenrivel.BikePlayer
{
	/// <summary>
	/// The look of the rider's fast-forward effect (also shown while protected).
	/// </summary>
	public class PlayerFastForwardRenderer : PlayerEffectRenderer
	{
	}
}
