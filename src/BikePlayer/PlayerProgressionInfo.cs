/*
 * Static tables and formulas that turn a level or upgrade level into game values: XP thresholds,
 * coin prices, trick time, score-item value, extra health and a score bonus of one percent per
 * level. Every method is a plain calculation over the constants below, except
 * CalculateFinalScoreWithBonus, which reads the local player's level from the application factory.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer
{
	public class PlayerProgressionInfo {
	
		public const float TRICK_TIME_BASE = 2.5f;
		private const float TRICK_TIME_INTERVAL = 0.3f;
	
		private const float HEALTH_UPGRADE_INTERVAL = 5f;
	
		private const int COINS_COUNT = 1500;
		private const int COINS_BASE_FOR_UPGRADE = 300;
		private const int COINS_MULTIPLY_FOR_UPGRADE = 500;
	
		private const int SCORE_ITEM_UPGRADE_INTERVAL = 5;
	
		public const int COIN_ITEM_SCORE = 250;
		private const int SCORE_ITEM_VALUE_BASE = 150;
	
		public const float ITEM_POWER_UP_DURATION = 5f;
		public const float ITEM_POWER_UP_DURATION_WITH_BROOST = 10f;
	
		private const float BASE_ENERGY_FOR_PRICE = 91;
		private const int ENERGY_PRICE_PER_POINT = 75;
	
		private const int PRICE_PER_XP_BONUS_POINT = 600;
		private const int PRICE_PER_COIN_BONUS_POINT = 1000;
		private const int PRICE_PER_TIRE_BONUS_POINT = 900;
		private const int PRICE_PER_DAMAGE_BONUS_POINT = 250;
		private const int PRICE_PER_TRICK_BONUS_POINT = 100;
	
		public static int GetXPRequiredAtLevel(int level)
		{
			int xpRequired = 0;
		
		
			// Levels 2 to 5 use fixed thresholds. From level 6 on, each level adds 3000, so level
			// 6 needs 6000 and level 8 needs 12000.
			switch(level)
			{
			case 2:
				xpRequired = 900;
				break;
			case 3:
				xpRequired = 1800;
				break;
			case 4:
				xpRequired = 3000;
				break;
			case 5:
				xpRequired = 4200;
				break;
			default:
				xpRequired = 6000 + 3000 * (level - 6);
				break;
			}

            return xpRequired;
		}
	
		/// <summary>
		/// Gets the nuts required for bike upgrade. Should calculate from specific bike props
		/// </summary>
		/// <returns>The nuts required for bike upgrade.</returns>
		/// <param name="nextLevel">Next level.</param>
		public static uint GetCoinsRequiredForBikeUpgrade(int nextLevel, ObjectUpgradeInfo[] objectUpgradeInfoList){
		
			// Prices the step from list entry nextLevel-1 to entry nextLevel, so both indexes must
			// exist. Each entry splits into an energy value and one skill value. If an entry has
			// several non-energy elements, the last one wins, and the skill type is read from the
			// earlier entry.
			float prevEnergy = 0;
			//get prev props
			int prevLvIndex = nextLevel -1;
			float prevPassiveSkillValue = 0;
			EUpgradeType passiveSkillUpgradeType = EUpgradeType.EUK_INVALID;
			{
				ObjectUpgradeInfo prevPropInfo = objectUpgradeInfoList[prevLvIndex];
				for(int i=0; i < prevPropInfo.m_objectUpgradeElements.Length; ++i){
					ObjectUpgradeElement element = prevPropInfo.m_objectUpgradeElements[i];
					if(element.m_key == EUpgradeType.EUK_ENERGY){
						prevEnergy = element.m_value;
					}else{
						prevPassiveSkillValue = element.m_value;
						passiveSkillUpgradeType = element.m_key;
					}
				
				}
			}
		
		
			//get next props
			float nextEnergy = 0;
			int nextLvIndex = nextLevel;
			float nextPassiveSkillValue = 0;
			{
				ObjectUpgradeInfo nextPropInfo = objectUpgradeInfoList[nextLvIndex];
				for(int i=0; i < nextPropInfo.m_objectUpgradeElements.Length; ++i){
					ObjectUpgradeElement element = nextPropInfo.m_objectUpgradeElements[i];
					if(element.m_key == EUpgradeType.EUK_ENERGY){
						nextEnergy = element.m_value;
					}else{
						nextPassiveSkillValue = element.m_value;
					}
				
				}
			}
		
			float cost = 0;
			// Each energy point gained costs 75 for every point it sits above 91. Going from 90 to
			// 93 adds 0 + 75 + 150 = 225.
			for(float i=prevEnergy + 1; i <= nextEnergy; ++i){
				cost += (Mathf.Max(0, i - BASE_ENERGY_FOR_PRICE) * ENERGY_PRICE_PER_POINT);
			}
		
		
			float passiveSkillPricePerPoint = 0;
			// Skill types without a price here, or no skill element at all, cost nothing, so only
			// energy is charged.
			switch(passiveSkillUpgradeType){
			case EUpgradeType.EUK_XP :
				passiveSkillPricePerPoint = PRICE_PER_XP_BONUS_POINT;
				break;
			case EUpgradeType.EUK_COIN:
				passiveSkillPricePerPoint = PRICE_PER_COIN_BONUS_POINT;
				break;
			case EUpgradeType.EUK_TIRELESS:
				passiveSkillPricePerPoint = PRICE_PER_TIRE_BONUS_POINT;
				break;
			case EUpgradeType.EUK_TRICK_TIME:
				passiveSkillPricePerPoint = PRICE_PER_TRICK_BONUS_POINT;
				break;
			}
		
			// A falling skill value adds nothing. An XP bonus going from 2 to 4 adds 2 × 600 =
			// 1200.
			cost += Mathf.Max(nextPassiveSkillValue - prevPassiveSkillValue, 0) * passiveSkillPricePerPoint;
		
		
		
			return (uint)Mathf.FloorToInt(cost);
		}
		
		public static int GetCoinsRequiredForUpgradeAtLevel(int level)
		{
			int coinsRequired = 0;
		
			if(level > 1)
			{
				// Level 1 and below cost nothing. Level 3 costs 300 + 2 × 500 = 1300.
				coinsRequired = COINS_BASE_FOR_UPGRADE + (level - 1) * COINS_MULTIPLY_FOR_UPGRADE;
			}
		
			return coinsRequired;
		}
		
		public static float GetTrickTimeFromUpgrade(int level)
		{
			// Level 1 gives the 2.5 base, and each further level adds 0.3, so level 3 gives 3.1.
			return TRICK_TIME_BASE + TRICK_TIME_INTERVAL * (level - 1);
		}
		
	
		public static int GetScoreItemScoreValueFromUpgrade(int level)
		{
			// Level 4 gives 150 + 3 × 5 = 165.
			return SCORE_ITEM_VALUE_BASE + SCORE_ITEM_UPGRADE_INTERVAL * (level - 1);
		}
	
		public static float GetExtraHealthFromUpgrade(int level)
		{
			// Level 1 adds nothing, and level 3 adds 10.
			return (level - 1) * HEALTH_UPGRADE_INTERVAL;
		}
	
		/// <summary>
		/// Gets the level bonus ratio, a increase each level by 1 percent.
		/// </summary>
		/// <returns>The level bonus ratio.</returns>
		/// <param name="level">Level.</param>
		public static float GetLevelBonusRatio(int level)
		{
			return (level - 1f)/100f;
		}

        public static int GetXPLeftToNextLevel(int currentLevel, int currentXP)
        {
            int xpRequiredForNextLevel = PlayerProgressionInfo.GetXPRequiredAtLevel(currentLevel + 1);
            // The result is negative once currentXP already passes the next threshold. At level 4
            // with 2500 XP, 4200 - 2500 = 1700 remain.
            return xpRequiredForNextLevel - currentXP;
        }

        public static int CalculateFinalScoreWithBonus(int baseScore)
        {
            Profile.PlayerProfile player = Fenrivel.Factory.ApplicationFactory.GetLocalPlayerProfile();

            // The bonus part is floored on its own: a base of 1234 at level 11 gives 1234 +
            // floor(123.4) = 1357.
            return baseScore + Mathf.FloorToInt(((float)baseScore) * PlayerProgressionInfo.GetLevelBonusRatio(player.m_currentLevel));
        }
	
		public static void GetLevelUpReward(int prevLevel, int nextLevel,out int diamondCount, out int coinsCount,out float levelBonusRatio)
		{
			// Rewards scale with the number of levels gained. From 3 to 5 that is 2 diamonds, 3000
			// coins and a bonus ratio of 0.04 for the new level.
			int disToNextLevel = nextLevel-prevLevel;
			diamondCount = disToNextLevel;
			coinsCount = disToNextLevel*COINS_COUNT;
			levelBonusRatio = PlayerProgressionInfo.GetLevelBonusRatio (nextLevel);
		}
	}
}
