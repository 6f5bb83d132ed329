/*
 * Styles a leaderboard row head by rank. Setting the rank writes the label and switches the header
 * sprite, the star sprite, and the rank label's position and scale between a top-three look and a
 * normal look. The label transform is cached and serialized through OnValidate in the editor, so
 * it must be in place before the rank setter runs.
 */
namespace Fenrivel.HUD.Friend {
	using System;
	using UnityEngine;

	public class FriendLeaderboardRowHeadHUD : MonoBehaviour {

		public Vector3 m_top3RankLabelPos;
		public Vector3 m_top3RankLabelScale;
		public Vector3 m_normalRankLabelPos;
		public Vector3 m_normalRankLabelScale;
		public UILabel m_rankLabel;
		public UISprite m_headerSprite;
		public UISprite m_starSprite;

		[HideInInspector]
		public String m_top3HeaderSpriteName;
		[HideInInspector]
		public String m_normalHeaderSpriteName;
		[HideInInspector]
		public String m_goldenStarSpriteName;
		[HideInInspector]
		public String m_blueStarSpriteName;

		[HideInInspector]
		[SerializeField]
		Transform _rankLabelTransform;

		public Int32 m_rank {
			get {
				Int32 rank;
				// Returns -1 when the label is missing or does not hold a number.
				if( m_rankLabel != null && Int32.TryParse( m_rankLabel.text,out rank ) ) {
					return rank;
				}
				return -1;
			}
			set {
				// Without all three widgets the rank is not applied at all, not even as label
				// text.
				if( m_rankLabel == null || m_headerSprite == null || m_starSprite == null ) {
					return;
				}

				m_rankLabel.text = value.ToString();
				// Rank 1 gets the golden star, and ranks 2 and 3 the blue star; both use the
				// top-three header and label placement. Any other value, including 0 or a
				// negative, hides the star and uses the normal layout.
				if( value == 1 ) {
					m_starSprite.enabled = true;
					_rankLabelTransform.localPosition = m_top3RankLabelPos;
					_rankLabelTransform.localScale = m_top3RankLabelScale;
					m_headerSprite.spriteName = m_top3HeaderSpriteName;
					m_starSprite.spriteName = m_goldenStarSpriteName;
				} else if( value == 2 || value == 3 ) {
					m_starSprite.enabled = true;
					_rankLabelTransform.localPosition = m_top3RankLabelPos;
					_rankLabelTransform.localScale = m_top3RankLabelScale;
					m_headerSprite.spriteName = m_top3HeaderSpriteName;
					m_starSprite.spriteName = m_blueStarSpriteName;
				} else {
					m_starSprite.enabled = false;
					_rankLabelTransform.localPosition = m_normalRankLabelPos;
					_rankLabelTransform.localScale = m_normalRankLabelScale;
					m_headerSprite.spriteName = m_normalHeaderSpriteName;
				}
			}
		}

		/// <summary>
		/// Runs in the editor when the inspector changes and keeps the serialized label transform
		/// in step with m_rankLabel, or null when none is assigned.
		/// </summary>
		void OnValidate() {
			if( m_rankLabel != null ) {
				_rankLabelTransform = m_rankLabel.transform;
			} else {
				_rankLabelTransform = null;
			}
		}
	}
}
