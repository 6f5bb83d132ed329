namespace Fenrivel.BikePlayer
{
	/// <summary>
	/// The look of the rider's invincible effect.
	/// </summary>
	public class PlayerInvincibleRenderer : PlayerEffectRenderer
	{
	}
}
