/*
 * Exposes the current environment and pattern info, hooks for tutorial start and end and for
 * entering a new environment, and the share of turning blocks.
 */
using UnityEngine;

namespace Fenrivel.Enviroment
{
	public interface IEnvironmentManager
	{
		EnvironmentInfo GetCurrentEnvironmentInfo();
		EnvironmentPatternInfo GetCurrentEnvironmentPatternInfo();
		void OnTutorialStart();
		void OnTutorialEnd();
		void OnEnterNewEnvironment();

		float m_percentOfTurningBlock { get; }
	}
}
