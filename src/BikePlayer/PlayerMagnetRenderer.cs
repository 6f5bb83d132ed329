namespace Fenrivel.BikePlayer
{
	/// <summary>
	/// The look of the rider's magnet effect.
	/// </summary>
	public class PlayerMagnetRenderer : PlayerEffectRenderer
	{
	}
}
