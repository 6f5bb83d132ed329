using UnityEngine;

namespace Fenrivel.Level
{
	/// <summary>
	/// Shows one texture, drawn at random, on a pooled board's renderer.
	/// </summary>
	public class TextureSwapper : MonoBehaviour
	{
		public Texture[] m_textures;

		public void RandomTexture()
		{
			Renderer boardRenderer = GetComponentInChildren<Renderer>();
			if(boardRenderer != null && m_textures != null && m_textures.Length > 0)
			{
				boardRenderer.material.mainTexture = m_textures[Random.Range(0, m_textures.Length)];
			}
		}
	}
}
