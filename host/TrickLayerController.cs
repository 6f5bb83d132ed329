using Fenrivel.Trick;
using UnityEngine;

namespace Fenrivel.Host
{
	/// <summary>
	/// Stand-in for the rider's missing animator controller, its trick layer (3) only: it starts in
	/// "TrickLayer.Idle", enters the trick's state while the "PlayTrick" parameter is above 0 and
	/// goes back to Idle when that state's clip has played once.
	/// </summary>
	public class TrickLayerController : MonoBehaviour
	{
		private const int LAYER = 3;

		private const string IDLE = "TrickLayer.Idle";

		private static readonly int PLAY_TRICK = Animator.StringToHash("PlayTrick");

		private Animator _animator;

		void Awake()
		{
			_animator = GetComponent<Animator>();
			_animator.Play(IDLE, LAYER);
		}

		void Update()
		{
			AnimatorStateInfo state = _animator.GetCurrentAnimatorStateInfo(LAYER);
			int trick = _animator.GetInteger(PLAY_TRICK);
			if (state.IsName(IDLE) && trick > 0)
			{
				_animator.Play("TrickLayer." + (ETrick)trick, LAYER);
			}
			else if (!state.IsName(IDLE) && state.normalizedTime >= 1f)
			{
				_animator.Play(IDLE, LAYER);
			}
		}
	}
}
