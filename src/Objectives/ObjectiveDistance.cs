/*
 * Turns a distance goal from the objective info into a 0-to-1 progress value, using live game
 * distance when game information exists and saved progress otherwise.
 */
using UnityEngine;

namespace Fenrivel.Objectives
{
	public class ObjectiveDistance : ObjectiveBase 
	{
		public ObjectiveDistance(IGameInformation gameInfomation, ObjectiveInfo objectiveInfo) : base(gameInfomation, objectiveInfo) {}

        private int GetGoalDistance() {
            return _objectiveInfo.m_intValue;
        }

		public override float GetProgress()
		{
			float result = 0f;
			if (_gameInfomation != null)
			{
				result = Mathf.Min(_gameInfomation.m_totalDistance / GetGoalDistance(), 1f);
			}
			else
			{
                // Saved progress 30 against a goal of 120 gives 0.25, and 150 is capped to 1.
                result = Mathf.Min((float)_objectiveInfo.m_intProgressValue / (float)GetGoalDistance(), 1f);
			}
			return result;
		}
	}
}
