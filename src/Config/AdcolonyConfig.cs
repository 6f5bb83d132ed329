using System;

namespace Fenrivel.Config
{
	/// <summary>
	/// AdColony settings; the AdColony video is not offered (NewMainMenuWatchBroosterAdcolony).
	/// </summary>
	[Serializable]
	public class AdcolonyConfig
	{
	}
}
