using UnityEngine;

namespace Fenrivel.PropertyAttribute
{
    /// <summary>
    /// Scene popup attribute.
    /// </summary>
	public class ScenePopupAttribute : UnityEngine.PropertyAttribute{
		/// <summary>
		/// Marker with no data; any drawing behaviour lives in the property drawer registered for
		/// it.
		/// </summary>
		public ScenePopupAttribute(){}
	}
}
