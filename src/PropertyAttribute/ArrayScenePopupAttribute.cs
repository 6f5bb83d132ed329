using System;
using UnityEngine;

namespace Fenrivel.PropertyAttribute
{
    /// <summary>
    /// Array scene popup attribute.
    /// </summary>
	public class ArrayScenePopupAttribute : UnityEngine.PropertyAttribute{
		/// <summary>
		/// Marker with no data; any drawing behaviour lives in the property drawer registered for
		/// it.
		/// </summary>
		public ArrayScenePopupAttribute(){}
	}
}
