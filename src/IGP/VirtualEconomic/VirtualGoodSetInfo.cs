/*
 * Wraps one customization set as a group of sellable parts. The constructor builds one part good
 * per NewPartInfo, picking the costume or bike subclass by model category, then builds the display
 * colour map. Aggregate properties walk every part to decide whether the set is usable or free and
 * what it costs. The unowned nut and wrench totals exclude each other, and m_lock decides which
 * one applies. UpdateLockStatus evaluates the content lock against a player profile; before it
 * runs, _lock keeps its default false, so the set reports unlocked.
 */
using UnityEngine;
using System.Collections.Generic;

using Fenrivel.Customization;
using Fenrivel.ContentLock;
using Fenrivel.Analytics;
using Fenrivel.IGP.IAP;

namespace Fenrivel.IGP.VirtualEconomic
{
    public class VirtualGoodSetInfo
	{
		/// <summary>
		/// Filled in the same order as customizationSetInfo.m_newPartInfoes.
		/// </summary>
		private VirtualGoodPart[] _virtualGoodParts; 
		
		private Dictionary<EColorMask, VirtualGoodColor> _displayVirtualGoodColor;
		
		private string _setID;
		private EModelCategory _modelCategory;
		
		/// <summary>
		/// Set only by UpdateLockStatus when the lock type is ECLT_FOREVER; it does not feed into
		/// m_lock.
		/// </summary>
		private bool _foreverLock;
		/// <summary>
		/// Raw lock result from UpdateLockStatus; m_lock masks it with part ownership.
		/// </summary>
		private bool _lock;
		
		private CustomizationSetInfo _customizationSetInfo;
		
		public VirtualGoodSetInfo(CustomizationSetInfo customizationSetInfo, Dictionary<EColorMask, VirtualGoodColor> defaultFreeGoodColor, VirtualGoodColor[] allGoodColor, IIAPProvider iapManager)
		{
			var newParts = customizationSetInfo.m_newPartInfoes;
			_virtualGoodParts = new VirtualGoodPart[newParts.Count];
			
			_setID = customizationSetInfo.m_SetID;
			_modelCategory = customizationSetInfo.m_modelCategory;
			
			for (int i=0; i<_virtualGoodParts.Length; ++i)
			{
				if (customizationSetInfo.m_modelCategory == EModelCategory.HUMANOID)
				{
					// Parts are created through ScriptableObject.CreateInstance, as Unity requires
					// for ScriptableObject types, rather than with new.
					_virtualGoodParts[i] = ScriptableObject.CreateInstance(typeof(VirtualGoodCostumePart)) as VirtualGoodCostumePart;
				}
				else if (customizationSetInfo.m_modelCategory == EModelCategory.BIKE)
				{
					_virtualGoodParts[i] = ScriptableObject.CreateInstance(typeof(VirtualGoodBikePart)) as VirtualGoodBikePart;
				}
				
				// Only the HUMANOID and BIKE categories fill the slot; any other category leaves
				// it null when this call is reached.
				_virtualGoodParts[i].Initialize(newParts[i], iapManager);
			}
			
            _customizationSetInfo = customizationSetInfo;
			
			// Runs after _customizationSetInfo is stored and every part is initialized.
			Initialize(customizationSetInfo.m_displayDefaultColorInfoes, defaultFreeGoodColor, allGoodColor);
		}
		
		public VirtualGoodPart[] m_virtualGoodParts
		{
			get{ return _virtualGoodParts; }
		}
		
		public Dictionary<EColorMask, VirtualGoodColor> m_displayVirtualGoodColor
		{
			get{ return _displayVirtualGoodColor; }
		}
		
		public string m_setName
		{
			get{ return _customizationSetInfo.m_name; }
		}
		
		public string m_setID
		{
			get{ return _setID; }
		}
		
		public EModelCategory m_modelCategory
		{
			get{ return _modelCategory; }
		}
		
		public bool m_canUseWholeSet
		{
			get
			{ 
				// An empty set counts as usable. The loop stops at the first part that cannot be
				// used.
				var canUseWholeSet = true; 
				for (var i=0; i<_virtualGoodParts.Length && canUseWholeSet; ++i)
				{
					canUseWholeSet = canUseWholeSet && _virtualGoodParts[i].m_canUsed;
				}
				return canUseWholeSet;
			}
		}
		
		public bool m_isThisSetFree
		{
			get
			{
				bool isThisSetFree = true;
				// An empty set counts as free, and the loop stops at the first part that is not
				// free.
				for (var i=0; i<_virtualGoodParts.Length && isThisSetFree; ++i)
				{
					isThisSetFree = isThisSetFree && _virtualGoodParts[i].m_free;
				}
				return isThisSetFree;
			}
		}
		
		public uint m_totalNutPrice
		{
			get 
			{
				// Sums every part, owned or not; for example, prices 100, 250 and 0 give 350. uint
				// addition wraps on overflow in the default unchecked context.
				uint totalNutPrice = 0;
				for (var i=0; i<_virtualGoodParts.Length; ++i)
				{
					totalNutPrice += _virtualGoodParts[i].m_nutCoinPrice;
				}
				return totalNutPrice;
			}
		}
		
		public uint m_unownedTotalNutPrice
		{
			get 
			{
				uint unownedTotalNutPrice = 0;
				
				// Nuts apply only while the set is unlocked; for example, an owned part at 100 and
				// an unowned one at 200 give 200. A locked set returns 0 here.
				if (!m_lock)
				{
					for (var i=0; i<_virtualGoodParts.Length; ++i)
					{
						if (!_virtualGoodParts[i].m_canUsed)
						{
							unownedTotalNutPrice += _virtualGoodParts[i].m_nutCoinPrice;
						}
					}
				}
				return unownedTotalNutPrice;
			}
		}
		
		public uint m_unownedTotalWrenchPrice
		{
			get 
			{
				uint unownedTotalWrenchPrice = 0;
				
				// The mirror of the nut total: wrench prices of unowned parts count only while the
				// set is locked, so at most one of the two totals is non-zero.
				if (m_lock)
				{
					for (var i=0; i<_virtualGoodParts.Length; ++i)
					{
						if (!_virtualGoodParts[i].m_canUsed)
						{
							unownedTotalWrenchPrice += _virtualGoodParts[i].m_wrenchCoinPrice;
						}
					}
				}
				return unownedTotalWrenchPrice;
			}
		}
		
		public bool ContainThisVirtualGoodPart(string goodID)
		{
			// Matches by id string, so a different part instance with the same id still counts.
			for (int i=0; i<_virtualGoodParts.Length; ++i)
			{
				if (_virtualGoodParts[i].m_id == goodID)
				{
					return true;
				}
			}
			
			return false;
		}
		
		public bool ContainThisVirtualGoodPart(VirtualGoodPart goodPart)
		{
			// Matches the exact part object rather than its id.
			for (int i=0; i<_virtualGoodParts.Length; ++i)
			{
				if (_virtualGoodParts[i] == goodPart)
				{
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Returns the first part in the given slot, or null if the set has none.
		/// </summary>
		public VirtualGoodPart GetVirtualGoodPart(EPart part)
		{
			VirtualGoodPart goodPart = null;
			for (int i=0; i<_virtualGoodParts.Length; ++i)
			{
				if (_virtualGoodParts[i].m_part == part)
				{
					goodPart = _virtualGoodParts[i];
					break;
				}
			}
			return goodPart;
		}
		
		#region lock system
		
		public bool m_hasForeverLock
		{
			get{ return _foreverLock; }
			private set{ _foreverLock = value; }
		}
		
		public bool m_lock
		{
			get
			{
				// Owning every part unlocks the set even when the requirement is not met; an unmet
				// requirement shows as locked only while some part is still unusable.
				return _lock && !m_canUseWholeSet;
			}
			private set{ _lock = value; }
		}
		
		public CustomizationSetInfo m_customizationSetInfo
		{
			get{ return _customizationSetInfo; }	
		}
		
		public ContentLockInfo GetContentLockInfo()
		{
			return _customizationSetInfo.m_lockInfo;
		}
		
		/// <summary>
		/// Starts locked and not forever-locked, then clears _lock when the measured value reaches
		/// m_unlockValue. For example, a level lock of 10 opens at level 10. ECLT_FOREVER and lock
		/// types with no case stay locked. A set with no lock info is unlocked.
		/// </summary>
		public void UpdateLockStatus(BikePlayer.Profile.PlayerProfile profile)
		{
			_lock = true;
			_foreverLock = false;
			
			if (_customizationSetInfo.m_lockInfo != null)
			{
				var ci = _customizationSetInfo.m_lockInfo;
				switch (_customizationSetInfo.m_lockInfo.m_lockType)
				{
					case EContentLockType.ECLT_LEVEL:
					{
						if (profile.m_currentLevel >= ci.m_unlockValue)
						{
							_lock = false;
						}
						break;
					}
					case EContentLockType.ECLT_OUTFIT_COUNT:
					{
						VirtualEconomicManager veManager = Factory.ApplicationFactory.GetVirtualEconomicManager();
						// Without a manager the outfit-count lock stays closed.
						if (veManager != null)
						{
							if (veManager.GetOwnCostumeCount() >= ci.m_unlockValue)
							{
								_lock = false;
							}
						}
						break;
					}
					
					case EContentLockType.ECLT_ENERGY_LEVEL:
					{
						if (profile.m_currentEnergyLevel >= ci.m_unlockValue)
						{
							_lock = false;
						}
						break;
					}
					
					case EContentLockType.ECLT_FRIEND_COUNT:
					{
						var onlineLeaderboardManager = Factory.ApplicationFactory.GetOnlineLeaderboardManager();
						if (onlineLeaderboardManager.GetFriendCount() >= ci.m_unlockValue)
						{
							_lock = false;
						}
						break;
					}
					
					case EContentLockType.ECLT_SCORE_LEVEL:
					{
						if (profile.m_currentScoreLevel >= ci.m_unlockValue)
						{
							_lock = false;
						}
						break;
					}
					
					case EContentLockType.ECLT_TRICK_COUNT:
					{
						var trickDataManager = Factory.ApplicationFactory.GetTrickDataManager();
						if (trickDataManager.GetOwnedTrickCount() >= ci.m_unlockValue)
						{
							_lock = false;
						}
						break;
					}
					
					case EContentLockType.ECLT_FOREVER:
					{
						_foreverLock = true;
						break;
					}
				}
			}
			else
			{
				_lock = false;
			}
		}
		
		#endregion
		
		private void Initialize(DefaultColorInfo[] displayColorInfoes, Dictionary<EColorMask, VirtualGoodColor> defaultFreeGoodColor, VirtualGoodColor[] allGoodColor)
		{
			// Rebuilt from scratch, so repeated calls do not accumulate entries.
			_displayVirtualGoodColor = new Dictionary<EColorMask, VirtualGoodColor>();
			
			if (displayColorInfoes != null)
			{
				// Each listed colour maps its mask to the first good in allGoodColor with an equal
				// colour. A colour with no match is skipped and falls back to the free default
				// below. A mask listed twice makes Dictionary.Add throw.
				for (int i=0; i<displayColorInfoes.Length; ++i)
		        {
		            for (int j=0; j<allGoodColor.Length; ++j)
		            {
		                if (allGoodColor[j].m_color == displayColorInfoes[i].m_customizationColorInfo.m_color)
		                {
		                    _displayVirtualGoodColor.Add(displayColorInfoes[i].m_colorMask, allGoodColor[j]);
		                    break;
		                }
		            }
		        }
			}
			
			// Set-specific colours take precedence; the free defaults only fill masks that are
			// still missing.
			foreach (var element in defaultFreeGoodColor)
	        {
	            if (!_displayVirtualGoodColor.ContainsKey(element.Key))
	            {
	                _displayVirtualGoodColor.Add(element.Key, element.Value);
	            }
	        }
		}
		
		/// <summary>
		/// Delegates to the customization data, so the set icon depends on the requested model type
		/// there.
		/// </summary>
		public void GetVirtualGoodSetIcon(EModelType modelType, out Texture2D icon)
		{
			_customizationSetInfo.GetCustomSetIcon(modelType, out icon);
		}
    }
}
