using System.Collections.Generic;
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.HUD;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.Trick
{
    /// <summary>
    /// The tricks' gesture patterns (Resources/GesturePatterns), which of them the player can
    /// use, and how many tricks the local profile owns.
    /// </summary>
    public class TrickDataManager
    {
        private Dictionary<ETrick, GesturePattern> _gesturePatterns = new Dictionary<ETrick, GesturePattern>();

        public void Initialize(VirtualEconomicManager virtualEconomicManager)
        {
            _gesturePatterns.Clear();
            foreach (GesturePattern pattern in Resources.LoadAll<GesturePattern>("GesturePatterns"))
            {
                _gesturePatterns[pattern.m_trick] = pattern;
            }
        }

        /// <summary>
        /// Reads the local profile, so it works before Initialize.
        /// </summary>
        public int GetOwnedTrickCount()
        {
            return ApplicationFactory.GetLocalPlayerProfile().GetOwnTrickCount();
        }

        /// <summary>
        /// Null for a trick without a pattern, e.g. ETrick.NONE.
        /// </summary>
        public GesturePattern GetGesturePattern(ETrick trick)
        {
            GesturePattern pattern;
            _gesturePatterns.TryGetValue(trick, out pattern);
            return pattern;
        }

        public Dictionary<ETrick, GesturePattern>.Enumerator GesturePatternEumerator()
        {
            return _gesturePatterns.GetEnumerator();
        }

        public void GetUnlockedTricks(out List<GesturePattern> patterns)
        {
            patterns = new List<GesturePattern>();
            foreach (GesturePattern pattern in _gesturePatterns.Values)
            {
                if (!pattern.isLocked())
                {
                    patterns.Add(pattern);
                }
            }
        }
    }
}
