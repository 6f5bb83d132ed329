using UnityEngine;

namespace Fenrivel.Customization
{
	/// <summary>
	/// Turns this model about Y while a finger or the mouse drags across the screen; a drag only
	/// starts inside m_activeArea, given in screen fractions (0 to 1 from the bottom left).
	/// </summary>
	public class CustomizationControl : MonoBehaviour
	{
		[SerializeField] private float _degreesPerScreenWidth = 360f;

		public Rect m_activeArea = new Rect(0f, 0f, 1f, 1f);

		private bool _dragging;
		private float _lastX;

		private void Update()
		{
			Vector3 pointer = Input.mousePosition;
			if (Input.GetMouseButtonDown(0))
			{
				_dragging = m_activeArea.Contains(new Vector2(pointer.x / Screen.width, pointer.y / Screen.height));
			}
			else if (!Input.GetMouseButton(0))
			{
				_dragging = false;
			}
			else if (_dragging)
			{
				transform.Rotate(0f, -(pointer.x - _lastX) / Screen.width * _degreesPerScreenWidth, 0f);
			}
			_lastX = pointer.x;
		}
	}
}
