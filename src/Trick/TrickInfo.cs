using UnityEngine;

namespace Fenrivel.Trick
{
    /// <summary>
    /// The trick prefab a rider carries (Player.m_TrickInfoPrefab). What tricks the rider can play
    /// is the Player's ITrickInformation, answered by its TrickManager.
    /// </summary>
    public class TrickInfo : MonoBehaviour
    {
    }
}
