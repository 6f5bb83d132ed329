using UnityEngine;

namespace Fenrivel.Level
{
	/// <summary>
	/// Fades a block's renderers in over m_fadeDuration seconds each time the block is enabled.
	/// </summary>
	public class BlockFading : MonoBehaviour
	{
		public float m_fadeDuration = 0.5f;

		private Renderer[] _renderers;
		private float _elapsed;

		void OnEnable()
		{
			_renderers = GetComponentsInChildren<Renderer>();
			_elapsed = 0.0f;
			SetAlpha(0.0f);
		}

		void Update()
		{
			if(_elapsed < m_fadeDuration)
			{
				_elapsed += Time.deltaTime;
				SetAlpha(Mathf.Clamp01(_elapsed / m_fadeDuration));
			}
		}

		void SetAlpha(float alpha)
		{
			foreach(Renderer blockRenderer in _renderers)
			{
				Color color = blockRenderer.material.color;
				color.a = alpha;
				blockRenderer.material.color = color;
			}
		}
	}
}
