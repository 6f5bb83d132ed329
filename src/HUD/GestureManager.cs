/*
 * Awake builds a 3x3 grid of point IDs 0 to 8, row-major. Start then passes the grid, the step
 * size, the unlocked trick patterns and the time and game sources to GestureHUD.Initialize.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.Factory;
using Fenrivel.Trick;

namespace Fenrivel.HUD
{
	public class GestureManager : MonoBehaviour 
	{
		/// <summary>
		/// Spacing between neighbouring points in HUD local units; the Vector2 becomes a Vector3
		/// with z set to 0.
		/// </summary>
		public Vector2 				m_stepBetweenArea = new Vector2(193,174);
		public GestureHUD			m_gestureHUD;
		public GestureRegconizer	m_gestureRegconizer;

		private List<GesturePattern>	_patterns;
		private int[,] 				_areaID;

		private void Awake () 
		{
			_areaID = new int[3,3];
			for(int i=0; i<_areaID.GetLength(0); i++)
			{
				for(int j=0; j<_areaID.GetLength(1); j++)
				{
					_areaID[i,j] = i*3+j;
				}
			}
		}

		private void Start() 
		{
			TrickDataManager trickDataManager = ApplicationFactory.GetTrickDataManager();
			trickDataManager.GetUnlockedTricks(out _patterns);
			m_gestureHUD.Initialize(_areaID, m_stepBetweenArea, _patterns, ApplicationFactory.GetIRealTimeData(), GameSceneFactory.GetGameInfo());
		}
	}
}
