/*
 * Sets a shop button's look from an EOutfitBuyButtonType: button sprites, a currency icon, and
 * either a price or a translated caption. Setting m_outfitBuyButton redraws only when the value
 * changes, and Start redraws with the serialized value. SetPrice saves the text and shows it;
 * redrawing a priced type puts the saved text back on the label. OWNED and WEAR read _modelInfo's
 * category, so Initialize must have been called before those types are drawn.
 */
using UnityEngine;
using Fenrivel.GameLocalization;
using Fenrivel.Customization;

namespace Fenrivel.HUD.NewMainMenuHUD.Outfitter
{
	public class OutfitBuyButtonHUD : MonoBehaviour 
	{
		[SerializeField] private EOutfitBuyButtonType _outfitBuyButton;
				
        public EOutfitBuyButtonType m_outfitBuyButton
        {
            get
            {
                return _outfitBuyButton;
            }
            set
            {
                // Equal values skip the redraw; call UpdateOutfitBuyButton() to force one. The
                // redraw runs before the field is assigned and uses the argument.
                if (_outfitBuyButton != value)
                {
                    UpdateOutfitBuyButton(value);
                    _outfitBuyButton = value;
                }
            }
        }
		/// <summary>
		/// Kept so the price can be restored after a caption state has hidden the price label.
		/// </summary>
		private string _priceText;
		
		[SerializeField] private UISprite _iconSprite;
		[SerializeField] private UIImageButton _imageButton;
		
		[SerializeField] private UILabel _priceLabel;
		[SerializeField] private UILabel _buttonTextLabel;
		
		[SerializeField, HideInInspector]
		private string _buyByCoinButtonSpriteName;
		[SerializeField, HideInInspector]
		private string _buyByDiamondButtonSpriteName;
		
		[SerializeField, HideInInspector]
		private string _diamondSpriteName;
		[SerializeField, HideInInspector]
		private string _coinSpriteName;
		[SerializeField, HideInInspector]
		private string _ownedSpriteName;
		
		[SerializeField, HideInInspector]
		private string _ownedButtonSpriteName;
		
	
		private IModelInfo _modelInfo;
		
		private bool _initialize = false;
		
		public void SetPrice(string priceText)
		{
			_priceText = priceText;
							
			_priceLabel.text = priceText;
		}
		
		public void Initialize(IModelInfo modelInfo)
		{
			// Only the first call takes effect. Later calls, even with another model, are ignored.
			if( _initialize == false)
			{	
				_modelInfo = modelInfo;
				_initialize = true;
			}
		}
						
		void Start () 
		{
				UpdateOutfitBuyButton(_outfitBuyButton);
		}
		
		/// <summary>
		/// OWNED, BUY_WITH_REAL_MONEY and UPGRADE return an empty icon name, which the caller
		/// treats as "hide the icon". Real money and upgrade reuse the coin button sprite, and WEAR
		/// shares the owned button sprite.
		/// </summary>
		private void GetSpriteName(EOutfitBuyButtonType type, out string spriteButtonName, out string spriteIconName)
		{
			spriteButtonName = null;
			spriteIconName = null;
			
			if( type == EOutfitBuyButtonType.BUY_BY_COIN)
			{
				spriteButtonName = _buyByCoinButtonSpriteName;
				spriteIconName = _coinSpriteName;
			}
			else if ( type == EOutfitBuyButtonType.BUY_BY_DIAMOND )
			{
				spriteButtonName = _buyByDiamondButtonSpriteName;
				spriteIconName = _diamondSpriteName;
				
			}
			else if ( type == EOutfitBuyButtonType.OWNED )
			{
				spriteButtonName = _ownedButtonSpriteName;
				spriteIconName = string.Empty;
			}
			else if ( type == EOutfitBuyButtonType.WEAR )
			{
				spriteButtonName = _ownedButtonSpriteName;
				spriteIconName = _ownedSpriteName;
			}
			else if ( type == EOutfitBuyButtonType.BUY_WITH_REAL_MONEY )
			{
				spriteButtonName = _buyByCoinButtonSpriteName;
				spriteIconName = string.Empty;
			}
			else if ( type == EOutfitBuyButtonType.UPGRADE)
			{
				spriteButtonName = _buyByCoinButtonSpriteName;
				spriteIconName = string.Empty;
			}
		}
		
		public void UpdateOutfitBuyButton()
		{
			UpdateOutfitBuyButton(_outfitBuyButton);
		}
		private void UpdateOutfitBuyButton(EOutfitBuyButtonType type)
		{
			// Nothing is redrawn unless the image button, its target and the icon sprite are all
			// assigned.
			if( _imageButton != null && _imageButton.target != null && _iconSprite != null)
			{
				string spriteButtonName;
				string spriteIconName;
				
				GetSpriteName(type, out spriteButtonName, out spriteIconName);
				
				// Every button state gets the same sprite, so hover and disabled look like normal.
				_imageButton.normalSprite = spriteButtonName;
				_imageButton.hoverSprite = spriteButtonName;
				_imageButton.disabledSprite = spriteButtonName;
				_imageButton.target.spriteName = spriteButtonName;
				
				
				if( spriteIconName != string.Empty)
				{
					_iconSprite.spriteName = spriteIconName;
					
					_iconSprite.gameObject.SetActive(true);
				}
				else
				{
					_iconSprite.gameObject.SetActive(false);
				}
				
				// Both categories show a caption in place of the price. WEAR reads "PutOn" for
				// HUMANOID and "Use" for BIKE, and OWNED reads "Owned". For any other category the
				// labels keep their previous state.
				if( type == EOutfitBuyButtonType.OWNED || type == EOutfitBuyButtonType.WEAR)
				{
					if( _modelInfo.m_currentModelCategory == EModelCategory.HUMANOID)
					{
						_priceLabel.enabled = false;
						_buttonTextLabel.enabled = true;
						
						if( type == EOutfitBuyButtonType.WEAR)
						{
							_buttonTextLabel.text = GameLocalizationManager.GetTranslateText("PutOn");
						}
						else if ( type == EOutfitBuyButtonType.OWNED)
						{
							_buttonTextLabel.text = GameLocalizationManager.GetTranslateText("Owned");
						}
					}
					else if ( _modelInfo.m_currentModelCategory == EModelCategory.BIKE)
					{
						_priceLabel.enabled = false;
						_buttonTextLabel.enabled = true;
						
						if( type == EOutfitBuyButtonType.WEAR)
						{
							_buttonTextLabel.text = GameLocalizationManager.GetTranslateText("Use");
						}
						else if ( type == EOutfitBuyButtonType.OWNED)
						{
							_buttonTextLabel.text = GameLocalizationManager.GetTranslateText("Owned");
						}
					}
				}
				else if( type == EOutfitBuyButtonType.UPGRADE)
				{
					_priceLabel.enabled = false;
					_buttonTextLabel.enabled = true;
					_buttonTextLabel.text = GameLocalizationManager.GetTranslateText("Upgrade");
				}
				else
				{					
					// Priced types (coin, diamond, real money) show _priceText, which stays null
					// until SetPrice is called.
					_buttonTextLabel.enabled = false;					
					_priceLabel.enabled = true;			
					
					_priceLabel.text = _priceText;
				}
			}
		}
	}
}
