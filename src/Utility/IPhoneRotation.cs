/*
 * Gives the phone's Z rotation in both radians and degrees, so callers read the unit they need.
 */
using Fenrivel.Utility;
using UnityEngine;
namespace Fenrivel.Utility
{
    public interface IPhoneRotation
    {
        float m_ZRotationRadian { get; }
        float m_ZRotationDegree { get; }
    }
}
