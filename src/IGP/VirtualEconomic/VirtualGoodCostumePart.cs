/*
 * Keeps the male and female variants of a single costume part. Initialize runs the shared base
 * setup, then scans the part's custom elements and keeps the id and icon of each MALE and FEMALE
 * element it meets. HaveElement matches an id against either variant. GetElementKey returns the
 * requested variant's key only, while GetElementIcon falls back to whichever icon exists.
 */
using UnityEngine;

using Fenrivel.Customization;
using Fenrivel.ContentLock;
using Fenrivel.Analytics;
using Fenrivel.IGP.IAP;

namespace Fenrivel.IGP.VirtualEconomic
{
	public class VirtualGoodCostumePart : VirtualGoodPart {
		
		private string _maleElementKey;
		private string _femaleElementKey;
		
		private Texture2D _maleIcon;
		private Texture2D _femaleIcon;
		
		public string m_maleElementKey
		{
			get 
			{
				return _maleElementKey;
			}
		}
		
		public string m_femaleElementKey
		{
			get 
			{
				return _femaleElementKey;
			}
		}
		
		public Texture2D m_maleIcon
		{
			get 
			{
				return _maleIcon;
			}
		}
		
		public Texture2D m_femaleIcon
		{
			get 
			{
				return _femaleIcon;
			}
		}
		
		
		public override void Initialize(NewPartInfo newPartInfo, IIAPProvider iapManager)
		{
			base.Initialize(newPartInfo, iapManager);
			
			var customElements = newPartInfo.m_partCustomElements;
			// Elements of any other model type are ignored. When two elements share a model type,
			// the later one overwrites the earlier.
			for (var i=0; i<customElements.Count; ++i)
			{
				var element = customElements[i];
				if (element.m_modelType == EModelType.MALE)
				{
					_maleElementKey = element.m_id;
					_maleIcon = element.m_icon;
				}
				else if (element.m_modelType == EModelType.FEMALE)
				{
					_femaleElementKey = element.m_id;
					_femaleIcon = element.m_icon;
				}
			}
		}
		
		public override bool HaveElement(string elementID)
		{
			return _maleElementKey == elementID || _femaleElementKey == elementID;
		}
		
		/// <summary>
		/// The requested icon wins if present, otherwise the male icon, then the female one; for
		/// example, a FEMALE request with only a male icon returns the male icon.
		/// </summary>
		public override Texture2D GetElementIcon(EModelType modelType)
		{
			if (modelType == EModelType.MALE && _maleIcon != null)
			{
				return _maleIcon;
			}
			else if (modelType == EModelType.FEMALE && _femaleIcon != null)
			{
				return _femaleIcon;
			}
			else if (_maleIcon != null)
			{
				return _maleIcon;
			}
			else if (_femaleIcon != null)
			{
				return _femaleIcon;
			}
			// Reached only when both icons are null, so this returns null.
			return _maleIcon;
		}
		
		public override string GetElementKey(EModelType modelType)
		{
			if (modelType == EModelType.MALE)
			{
				return _maleElementKey;
			}
			else if (modelType == EModelType.FEMALE)
			{
				return _femaleElementKey;
			}
			// Unlike the icon lookup there is no fallback, so an absent variant or any other model
			// type yields null.
			return null;
		}
	}
}
