using Fenrivel.BikePlayer;

namespace Fenrivel.Events.Trigger
{
	public partial class InputTurnSplineDisabledEvent
	{
		partial void SetSplineFollowing(BasePlayer rider, bool enabled)
		{
			((Player)rider).EnableSplineFollowingMode(enabled, enabled ? ETurnType.INVALID : m_turnType);
		}
	}
}
