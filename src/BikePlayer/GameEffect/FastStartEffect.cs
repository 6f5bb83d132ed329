namespace Fenrivel.BikePlayer.GameEffect
{
	/// <summary>
	/// The fast-start booster: while it lasts the run goes at double time and the rider is fully
	/// protected (the booster also brings a magnet and invincibility of the same duration).
	/// </summary>
	public class FastStartEffect : GameEffectBase
	{
		public FastStartEffect(float duration, System.Action<GameEffectBase> onEnd)
			: base(EGameEffectType.FAST_START, duration, onEnd)
		{
		}
	}
}
