/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer
{
	public delegate void DOnDoSomething();
}
