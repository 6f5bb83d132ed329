using UnityEngine;

namespace Fenrivel.AWS
{
	/// <summary>
	/// Runs the AWS clients' request coroutines; kept across scene loads.
	/// </summary>
	public class AWSMonoBehaviour : MonoBehaviour
	{
	}
}
