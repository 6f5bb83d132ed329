/*
 * A warning popup that shows a message, runs an optional callback once OK is released, and keeps a
 * frame sprite sized to the content under _rootContextBound. Setting expects the message at index
 * 0 and the hide callback at index 1, and it clears the cache so the next pass resizes the frame.
 * AdjustFrame runs in every Update and on inspector changes, including in edit mode.
 */
using UnityEngine;
using System;

namespace Fenrivel.HUD.Facebook
{
	[ExecuteInEditMode]
	public class GameLoginWarningPopup : Popup
	{
		public UILabel				m_warningLabel;
		public ButtonCallBack		m_okButtonCallback;
		[SerializeField] private UISprite		_spriteFrame;
		[SerializeField] private Transform		_rootContextBound;
		[SerializeField] private Vector2		_offsetScaleFrame	= new Vector2(20f, 20f);
		[SerializeField] private Vector2		_offsetPosFrame 	= new Vector2(0f , 10f);

		private Action 	_onHide;
		private string 	_cachText;
		private int		_cachLabelWidth;
		private Bounds	_prevBound 			= new Bounds();

		public override bool	m_dontShowOtherUntilHideThis { get {return true;} }

		protected override void OnInitialize ()
		{
			base.OnInitialize ();
			m_okButtonCallback.m_OnPress = OnPressOKButton;
		}

		public override void Setting (params object[] setting)
		{
			base.Setting (setting);

			m_warningLabel.text = setting[0] as string;
			_onHide 			= setting [1] as Action;

			_cachText		= null;
			_cachLabelWidth = 0;
		}

		private void OnDrawGizmosSelected ()
		{
			if(_rootContextBound != null)
			{
				Bounds contextBounds = NGUIMath.CalculateAbsoluteWidgetBounds(_rootContextBound);
				
				Gizmos.DrawWireCube(contextBounds.center , contextBounds.size);
			}
		}

		private void OnValidate ()
		{
			AdjustFrame(true);
		}

		private void AdjustFrame (bool isSerializeChange)
		{
			if(_rootContextBound == null)
				return;

			Bounds contextBounds = NGUIMath.CalculateRelativeWidgetBounds(_rootContextBound);

			if(_spriteFrame != null && m_warningLabel != null && _rootContextBound != null)
			{
				// Resizes only when the text, the line width or the content bounds changed since
				// the last pass, or when a serialized change forces it. This keeps Update from
				// rewriting the transform on every frame.
				if(m_warningLabel.text != _cachText 		|| 
				   m_warningLabel.lineWidth != _cachLabelWidth		||
				   isSerializeChange 							||
				   _prevBound != contextBounds)
				{
					_cachText 		= m_warningLabel.text;
					_cachLabelWidth = m_warningLabel.lineWidth;

					Transform sprTrans = _spriteFrame.cachedTransform;
					
					Vector3 newScale = sprTrans.localScale;
					// Frame scale is the content size plus padding. For example, content of 200 by
					// 80 with the default 20,20 offset gives 220 by 100, centred on the content
					// and shifted up by 10.
					newScale.x = contextBounds.size.x + _offsetScaleFrame.x;
					newScale.y = contextBounds.size.y + _offsetScaleFrame.y;
					sprTrans.localScale = newScale;

					Vector3 newPos = sprTrans.localPosition;
					newPos.x = contextBounds.center.x + _offsetPosFrame.x;
					newPos.y = contextBounds.center.y + _offsetPosFrame.y;
					sprTrans.localPosition = newPos;
				}
			}

			// Stored even when no resize happened, so the next comparison reacts only to new
			// changes.
			_prevBound = contextBounds;
		}

		private void Update ()
		{
			AdjustFrame(false);
		}

		/// <summary>
		/// Hides on release, then calls the callback that Setting stored, if there is one.
		/// </summary>
		private void OnPressOKButton (bool isPress)
		{
			if(!isPress)
			{
				Hide(true);
				
				if(_onHide != null)
					_onHide ();
			}
		}
	}
}
