/*
 * Shows one racer marker on the friend racing track: a profile picture and a rank label over a
 * background sprite. Setting the rank picks the sprite, its scale and the label position. Awake
 * caches every child widget so that OffsetDepth can shift all their draw depths together.
 */
namespace Fenrivel.HUD.Friend {
	using System;
	using UnityEngine;

	public class FriendRacingRankHUD : MonoBehaviour {

		/// <summary>
		/// With these defaults the circle is half the star's width and height.
		/// </summary>
		public Vector3 m_circleSpriteScale = new Vector3( 33.0f,35.0f,1.0f);
		public Vector3 m_starSpriteScale = new Vector3( 66.0f,70.0f,1.0f);

		public UITexture m_uiProfilePicture;
		public UILabel m_rankLabel;
		public UISprite m_rankBackgroundSprite;

		/// <summary>
		/// The sub label transform, this is for creating effect from circle to star
		/// </summary>
		public Transform m_rankTransform;
		public Vector3 m_starSpriteLocalPos;
		public Vector3 m_circleLocalPos;

		[HideInInspector]
		public String m_goldenStarSpriteName;
		[HideInInspector]
		public String m_blueStarSpriteName;
		[HideInInspector]
		public String m_circleSpriteName;

		UIWidget[] _uiWidgets;
		
		public Texture2D m_profilePicture {
			get {
				// Returns null when the assigned texture is not a Texture2D.
				return m_uiProfilePicture.mainTexture as Texture2D;
			}
			set {
				if( m_uiProfilePicture != null ) {
					m_uiProfilePicture.mainTexture = value;
				}
			}
		}
		public Int32 m_rank {
			get {
				Int32 rank = 0;
				// Returns 0 when the label is missing or does not hold a number.
				if( m_rankLabel != null && Int32.TryParse( m_rankLabel.text,out rank ) ) {
					return rank;
				}
				return rank;
			}
			set {
				if( m_rankLabel == null || m_rankBackgroundSprite == null || m_rankTransform == null ) {
					return;
				}

				m_rankLabel.text = value.ToString();
				// Rank 1 uses the golden star, and ranks 2 and 3 the blue star, both at star scale
				// and star label position. Any other rank, including 0 or a negative, uses the
				// circle sprite, circle scale and circle label position.
				if( value == 1 ) {

					m_rankBackgroundSprite.spriteName = m_goldenStarSpriteName;
					m_rankBackgroundSprite.cachedTransform.localScale = m_starSpriteScale;
					m_rankTransform.localPosition = m_starSpriteLocalPos;

				} else if( value >= 2 && value <= 3 ) {

					m_rankBackgroundSprite.spriteName = m_blueStarSpriteName;
					m_rankBackgroundSprite.cachedTransform.localScale = m_starSpriteScale;
					m_rankTransform.localPosition = m_starSpriteLocalPos;

				} else {
					
					m_rankBackgroundSprite.spriteName = m_circleSpriteName;
					m_rankBackgroundSprite.cachedTransform.localScale = m_circleSpriteScale;
					m_rankTransform.localPosition = m_circleLocalPos;
				}
			}
		}

		void Awake() {
			// Passing true also collects widgets on inactive children.
			Component[] components = GetComponentsInChildren( typeof( UIWidget ), true );
			_uiWidgets = new UIWidget[components.Length];
			for( Int32 i = 0;i < _uiWidgets.Length;i++ ) {
				_uiWidgets[i] = components[i] as UIWidget;
			}
		}
		void Destroy() {
			_uiWidgets = null;
		}
		/// <summary>
		/// Adds depth to each cached widget's current depth, so repeated calls accumulate. Awake
		/// must have filled the cache first.
		/// </summary>
		public void OffsetDepth( Int32 depth ) {
			for( Int32 i = 0;i < _uiWidgets.Length;i++ ) {
				_uiWidgets[i].depth = _uiWidgets[i].depth + depth;
			}
		}
	}
}
