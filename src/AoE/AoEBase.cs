using Fenrivel.BikePlayer;
using UnityEngine;

namespace Fenrivel.AoE
{
	/// <summary>
	/// Base class for Area of effect game object.
	/// Inherit this class to implement Area of Effect behaviour.
	/// 
	/// Don't forget writing 
	///		AoEBase's AWAKE before your AWAKE.
	///		Also assign correct layer.
	/// </summary>
	public class AoEBase : MonoBehaviour
	{
		/// <summary>
		/// Derived classes must call this first so the collider sits on the "AoE" layer that the
		/// physics setup relies on.
		/// </summary>
		protected virtual void Awake()
		{
			gameObject.layer = LayerMask.NameToLayer("AoE");
		}
    }


}
