/*
 * Holds one difficulty level's tuning values and a score map keyed by EDifficultyScore. The
 * constructor starts the map empty so entries can be added without a null check, though the public
 * setter can replace it.
 */
using Fenrivel.HUD;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel
{
    public class DifficultyInfo
    {
        public DifficultyInfo()
        {
            m_difficultyMap = new Dictionary<EDifficultyScore, Int32>();
        }
        public Int32 m_level
        {
            get;
            set;
        }
        public Single m_speed
        {
            get;
            set;
        }
        public Single m_duration
        {
            get;
            set;
        }
        public Single m_obstacleInterval
        {
            get;
            set;
        }
        public Single m_elephantInterval
        {
            get;
            set;
        }
        public Single m_elephantSpeed
        {
            get;
            set;
        }
        public Dictionary<EDifficultyScore,Int32> m_difficultyMap
        {
            get;
            set;
        }
    }
}
