using UnityEngine;

namespace Fenrivel.BikePlayer
{
	/// <summary>
	/// Shows an effect on a rider: its objects are active only while it is turned on.
	/// </summary>
	public class PlayerEffectRenderer : EventMonoBehavior
	{
		public GameObject[] m_effectObjects = new GameObject[0];

		protected virtual void Awake()
		{
			TurnOff();
		}

		public void TurnOn()
		{
			Show(true);
		}

		public void TurnOff()
		{
			Show(false);
		}

		private void Show(bool show)
		{
			foreach (GameObject effectObject in m_effectObjects)
			{
				if (effectObject != null)
				{
					effectObject.SetActive(show);
				}
			}
		}
	}
}
