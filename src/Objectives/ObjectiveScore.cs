/*
 * Computes score-objective progress as the current score divided by the goal score in the
 * objective info, with saved progress used when no game information is given.
 */
using UnityEngine;

namespace Fenrivel.Objectives
{
	public class ObjectiveScore : ObjectiveBase 
	{
        private int _score;

        public ObjectiveScore(IGameInformation gameInfomation, ObjectiveInfo objectiveInfo) : base(gameInfomation, objectiveInfo) {}

        private int GetGoalScore() {
            return _objectiveInfo.m_intValue;
        }

		public override float GetProgress()
		{
			float result = 0f;
			if (_gameInfomation != null)
			{
				// A score of 500 against a goal of 2000 yields 0.25, and any score at or above the
				// goal yields 1.
				result = Mathf.Min((float)(int)_gameInfomation.m_score / (float)GetGoalScore(), 1f);
			}
			else
			{
                result = Mathf.Min((float)_objectiveInfo.m_intProgressValue / (float)GetGoalScore(), 1f);
			}
			return result;
		}
	}
}
