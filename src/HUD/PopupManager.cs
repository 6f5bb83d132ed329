/*
 * Registers popups by their concrete type, one instance per type, and tracks at most one current
 * popup. ShowPopup immediately scales away the current popup before showing the next, unless the
 * current one blocks others. In that case the request is kept in a single pending slot and shown
 * from OnPopupHide once the blocker hides. OnPopupHide is given to each popup at init and moves
 * the current type to previous.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Fenrivel.HUD
{
	public class PopupManager : MonoBehaviour 
	{
		public Popup[] m_popups;
		public bool m_dontShowOtherPopupUntilHideThis;

		private Dictionary<Type, Popup> _popupDict;
		private Type _currentPopupType;
		private Type _previousPopupType;
		private bool _isInitialize;
		private Type _showLaterPopupType;

		public Type m_currentShowPopupType
		{
			get
			{
				return _currentPopupType;
			}
		}

		public Type m_previousShowPopupType
		{
			get
			{
				return _previousPopupType;
			}
		}

		private void Awake()
		{
			Initialize();
		}

		/// <summary>
		/// Ignores repeat calls, so both Awake and outside callers can use it. Null entries are
		/// skipped; two entries of the same type make Dictionary.Add throw.
		/// </summary>
		public void Initialize()
		{
			if (!_isInitialize)
			{
				gameObject.tag = "PopupManager";


				_currentPopupType = null;
				_isInitialize = true;
				_popupDict = new Dictionary<Type, Popup>();
				for (int i = 0; i < m_popups.Length; ++i)
				{
					if (m_popups[i] != null)
					{
						m_popups[i].Initialize(this, OnPopupHide);
						_popupDict.Add(m_popups[i].GetType(), m_popups[i]);
					}
				}
			}
		}

		/// <summary>
		/// False for types that were never registered.
		/// </summary>
		public bool IsShow(Type popupType)
		{
			Popup popup;
			if (_popupDict.TryGetValue(popupType, out popup))
			{
				return popup.m_show;
			}
			return false;
		}

		public bool IsShowAnyPopup()
		{
			return _currentPopupType != null;
		}

		public bool HavePopupType(Type type)
		{
			return _popupDict.ContainsKey(type);
		}

		public void AddPopup(Popup popup)
		{
			Type type = popup.GetType();
			// A popup whose type is already registered is ignored and not initialized.
			if (!_popupDict.ContainsKey(type))
			{
				popup.Initialize(this, OnPopupHide);
				_popupDict.Add(type, popup);
			}
		}


		public Popup ShowPopup(Type popupType, params object[] setting)
		{
			Popup popup = null;
			// An unregistered type does nothing and returns null.
			if (_popupDict.TryGetValue(popupType, out popup))
			{
				Popup currentShowPopup;
				if (_currentPopupType == null || !_popupDict.TryGetValue(_currentPopupType, out currentShowPopup) || !currentShowPopup.m_dontShowOtherUntilHideThis)
				{
					HideLastPopup(true);
					_currentPopupType = popupType;
					popup.Show();
				}
				else
				{
					// Only one request is kept, so a later deferred request replaces an earlier
					// one.
					_showLaterPopupType = popupType;
				}
				// Settings are applied even when the show is deferred.
				popup.Setting(setting);
			}
			return popup;
		}

		public void HideLastPopup()
		{
			HideLastPopup(false);
		}

		public void HideLastPopup(bool scaleDownImmediately)
		{
			// order by hide gameobject status.
			// 1. last show popup
			// 2. since last popup can be always hide, so should check not show current and previous popup also.
			if (_currentPopupType != null)
			{
				_popupDict[_currentPopupType].Hide(scaleDownImmediately);
			}
			else if (_previousPopupType != null && scaleDownImmediately && _popupDict[_previousPopupType].m_isTweening)
			{
				_popupDict[_previousPopupType].Hide(scaleDownImmediately);
			}
		}

		private void OnPopupHide(Popup popup)
		{
			// Hides of popups that are not current, such as the previous one, change nothing.
			if (_currentPopupType == popup.GetType())
			{
				_previousPopupType = _currentPopupType;
				_currentPopupType = null;

				Popup showLaterPopup;
				// The pending popup is shown only when the popup being hidden was a blocker.
				if (popup.m_dontShowOtherUntilHideThis && _showLaterPopupType != null && _popupDict.TryGetValue(_showLaterPopupType, out showLaterPopup))
				{
					_currentPopupType = _showLaterPopupType;
					_showLaterPopupType = null;
					showLaterPopup.Show();
				}
			}
		}
	}
}
