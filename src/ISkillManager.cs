/*
 * Reports skill values through out parameters and fills caller-supplied dictionaries with coin
 * type ratios; it also checks trick ownership and prints all tricks.
 */
using UnityEngine;
using System.Collections.Generic;

using Fenrivel.Items;

namespace Fenrivel
{
	public interface ISkillManager
	{
		/// <summary>
		/// The ratio dictionary is not an out parameter, so the caller must create it before the
		/// call and reads the ratios from it afterward.
		/// </summary>
		void			GetInvincibleSkillInfo( out float duration, out bool enableSmashedWrench, Dictionary<ItemCoin.ENutCoinType, int> smashedCoinsRatio );
		void			GetMagnetSkillInfo( out float duration, out int coinMultiply );
		void			GetCoinSkillInfo( out int coinMultiply, Dictionary<ItemCoin.ENutCoinType, int> coinsRatio );
		void			GetTrickSkillInfo( out float duration, out int failedTimes, out float scoreMultiply );
		void			GetFastForwardSkillInfo( out float duration );
		
		bool			OwnThisTrick(Trick.ETrick trick);
		void			PrintAllTricks();
	}
}
