/*
 * Measures nut-collection progress as the collected count over the goal count from the objective
 * info, preferring the live coin count and falling back to saved progress.
 */
using UnityEngine;

namespace Fenrivel.Objectives
{
	public class ObjectiveNuts : ObjectiveBase 
	{
        public ObjectiveNuts(IGameInformation gameInfomation, ObjectiveInfo objectiveInfo) : base(gameInfomation, objectiveInfo) {}

        private int GetGoalNutCount() {
            return _objectiveInfo.m_intValue;
        }

		public override float GetProgress()
		{
			float result = 0f;
			if (_gameInfomation != null)
			{
				// Mathf.Min clamps the ratio to 1, so collecting past the goal still reads as
				// complete.
				result = Mathf.Min((float)(uint)_gameInfomation.m_coinCount / GetGoalNutCount(), 1f);
			}
			else
			{
                result = Mathf.Min((float)_objectiveInfo.m_intProgressValue / (float)GetGoalNutCount(), 1f);
			}
			return result;
		}
	}
}
