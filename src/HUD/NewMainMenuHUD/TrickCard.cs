using System;
using UnityEngine;
using Fenrivel.GameLocalization;
using Fenrivel.Trick;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	/// <summary>
	/// A trick's card: the face shows the trick's icon and name, the back hides them. A click
	/// reports the card's trick; a picked card slides to the middle of the screen and back.
	/// </summary>
	public class TrickCard : MonoBehaviour
	{
		[SerializeField] private GameObject _front;
		[SerializeField] private GameObject _back;
		[SerializeField] private UITexture _icon;
		[SerializeField] private UILabel _nameLabel;
		[SerializeField] private float _moveDuration = 0.3f;

		public event Action<ETrick> m_onSelectCardCallback;
		public event Action<TrickCard> m_finishedTween;

		private Vector3 _originalPosition;

		public ETrick m_trick { get; private set; }
		public ETrickRank m_rank { get; private set; }

		/// <summary>
		/// A null pattern (an empty slot) leaves the card blank with no trick.
		/// </summary>
		public void SetGesturePattern(GesturePattern pattern)
		{
			m_trick = pattern != null ? pattern.m_trick : ETrick.NONE;
			m_rank = pattern != null ? pattern.m_trickRank : ETrickRank.FREE;
			_icon.mainTexture = pattern != null ? pattern.m_icon : null;
			_nameLabel.text = pattern != null ? GameLocalizationManager.GetTranslateText(pattern.name) : string.Empty;
		}

		public void ShowBack()
		{
			_front.SetActive(false);
			_back.SetActive(true);
		}

		public void RevealCard()
		{
			_front.SetActive(true);
			_back.SetActive(false);
		}

		/// <summary>
		/// Reports the card through m_finishedTween once it has reached the middle of the screen.
		/// </summary>
		public void BeginMoveToCenter()
		{
			_originalPosition = transform.localPosition;
			TweenPosition tween = TweenPosition.Begin(gameObject, _moveDuration, transform.parent.InverseTransformPoint(Vector3.zero));
			tween.onFinished = OnReachCenter;
		}

		public void EndMoveBackToOriginal()
		{
			TweenPosition.Begin(gameObject, _moveDuration, _originalPosition).onFinished = null;
		}

		private void OnReachCenter(UITweener tween)
		{
			if (m_finishedTween != null)
			{
				m_finishedTween(this);
			}
		}

		private void OnClick()
		{
			if (m_onSelectCardCallback != null)
			{
				m_onSelectCardCallback(m_trick);
			}
		}
	}
}
