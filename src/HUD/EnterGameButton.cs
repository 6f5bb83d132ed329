/*
 * Loads the main menu scene when a press is released, and restarts a scale tween whenever
 * FinishedTweenScale is called.
 */
using UnityEngine;
using System.Collections;
using Fenrivel.Scene;

namespace Fenrivel.HUD
{
	public class EnterGameButton : MonoBehaviour
	{
		private void OnPress (bool isPress)
		{
			if(!isPress)
			{
				Application.LoadLevel(SceneCollection.NewMainMenuScene);
			}
		}


		private IEnumerator StartInfiniteTweenScale ()
		{
			// Waits until the end of the frame before reconfiguring the tween. It then pulses x
			// and y between 0.95 and 1 in ping-pong over 0.75 seconds.
			yield return new WaitForEndOfFrame();

			TweenScale tweenScale = gameObject.GetComponent(typeof(TweenScale)) as TweenScale;

			if(tweenScale != null)
			{
				tweenScale.enabled = true;
				tweenScale.delay = 0;
				tweenScale.duration = 0.75f;
				tweenScale.style = UITweener.Style.PingPong;
				tweenScale.animationCurve = new AnimationCurve
					(
					new Keyframe(0.0f, 0.0f, 0f, 1f), 
					new Keyframe(1.0f, 1.0f, 1, 0f)
					);
				tweenScale.from.Set(0.95f, 0.95f, 1);
				tweenScale.to.Set(1f, 1f, 1);
				tweenScale.Play(true);
			}
		}
		
		private void FinishedTweenScale ()
		{
			StartCoroutine( StartInfiniteTweenScale() );
		}
	}
}
