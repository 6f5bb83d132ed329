/*
 * Holds the two currency balances as ObscuredUInt values from the anti-cheat library rather than
 * as plain integers.
 */
using CodeStage.AntiCheat.ObscuredTypes;

namespace Fenrivel.BikePlayer.Profile
{
	public class PlayerVirtualMoney
	{
		public ObscuredUInt m_playerNutCoin;
		public ObscuredUInt m_playerWrenchCoin;
		
		public PlayerVirtualMoney(uint nutCoin, uint wrenchCoin){
			m_playerNutCoin = (ObscuredUInt)nutCoin;
			m_playerWrenchCoin = (ObscuredUInt)wrenchCoin;
		}
		
	}
}
