/*
 * Exposes one leaderboard row's rank, score, name and picture as properties that read and write
 * the attached NGUI widgets. Rank is passed through to the row head, which styles the row from it.
 */
namespace Fenrivel.HUD.Friend {
	using System;
	using UnityEngine;

	public class FriendLeaderboardRowHUD : MonoBehaviour {
		public UILabel m_nameLabel;
		public UILabel m_scoreLabel;
		public UITexture m_profilePictureUI;
		public FriendLeaderboardRowHeadHUD m_rowHeadHUD;

		/// <summary>
		/// Longer names are cut so that the shown text, three dots included, is at most this many
		/// characters.
		/// </summary>
		public readonly int MAX_NAME_LENGTH = 10;

		public Int32 m_rank {
			get {
				if( m_rowHeadHUD != null ) {
					return m_rowHeadHUD.m_rank;
				}
				return 0;
			}
			set {
				if( m_rowHeadHUD != null ) {
					m_rowHeadHUD.m_rank = value;
				}
			}
		}
		public Int32 m_score {
			get {
				Int32 score;
				// The score is read back from the label text, so it is 0 when the label is missing
				// or does not hold a number.
				if( m_scoreLabel != null && Int32.TryParse( m_scoreLabel.text, out score ) ) {
					return score;
				}
				return 0;
			}
			set {
				if( m_scoreLabel != null ) {
					m_scoreLabel.text = value.ToString();
				}
			}
		}
		public String m_name {
			get {
				if( m_nameLabel != null ) {
					return m_nameLabel.text;
				}
				return String.Empty;
			}
			set {
				if( m_nameLabel != null ) {
					if( value.Length <= MAX_NAME_LENGTH ) {
						m_nameLabel.text = value;
					} else {
						// Example with a limit of 10: a 14-character name keeps its first 7
						// characters, trailing spaces trimmed, plus "...", so at most 10
						// characters show.
						m_nameLabel.text = value.Substring(0,MAX_NAME_LENGTH-3).Trim() + "...";
					}
				}
			}
		}
		public Texture m_profilePicture {
			get {
				if( m_profilePictureUI != null ) {
					return m_profilePictureUI.mainTexture;
				}
				return null;
			}
			set {
				if( m_profilePictureUI != null ) {
					m_profilePictureUI.mainTexture = value;
				}
			}
		}


	}
}
