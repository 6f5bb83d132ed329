using System.Collections.Generic;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.HUD.NewMainMenuHUD.Outfitter
{
	/// <summary>
	/// Shop order of the sets: free sets first, then sets that are not locked, then by total coin
	/// price, then by set id.
	/// </summary>
	public class VirtualGoodSetInfoOrderClass : IComparer<VirtualGoodSetInfo>
	{
		public int Compare(VirtualGoodSetInfo x, VirtualGoodSetInfo y)
		{
			int order = y.m_isThisSetFree.CompareTo(x.m_isThisSetFree);
			if (order == 0)
			{
				order = x.m_lock.CompareTo(y.m_lock);
			}
			if (order == 0)
			{
				order = x.m_totalNutPrice.CompareTo(y.m_totalNutPrice);
			}
			return order != 0 ? order : string.CompareOrdinal(x.m_setID, y.m_setID);
		}
	}
}
