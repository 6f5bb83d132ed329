/*
 * Wraps the native plugin's game services. It starts authentication of the local user, reports
 * achievement progress and leaderboard scores, and opens the achievements and leaderboard screens.
 * Each request passes a private callback that only logs the outcome, so callers get no result
 * back.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace Fenrivel.GameService
{
	public class GameServiceManager
	{
		public void Authenticate()
		{
			// The flag is set as soon as a request starts, not when it succeeds, so later calls do
			// nothing even if authentication failed or is still pending.
			if(_initialized == false)
			{
				if(NPBinding.GameServices.LocalUser.IsAuthenticated == false)
        		{
            		NPBinding.GameServices.LocalUser.Authenticate(OnFinishedAuthentication);
        		}
				else
				{
					// An already authenticated user gets the callback at once, with success and an
					// empty error.
					OnFinishedAuthentication(true, string.Empty);
				}
				
				_initialized = true;
			}
		}
			
		public void ReportAchievement(string achievemnetID, int score)
		{
			NPBinding.GameServices.ReportProgressWithGlobalID(achievemnetID, score, OnFinishReportAchievement);
		}
		
		public void ReportScore(long score)
		{
			NPBinding.GameServices.ReportScoreWithGlobalID(SCORE_LEADERBORD_ID, score, OnFinishedReportScore);
		}		
		
		public void OpenAchievement()
		{
            NPBinding.GameServices.ShowAchievementsUI(OnAchievementUIClosed);
		}
	
		public void OpenLeaderboard()
		{
			// Opens the leaderboard named by SCORE_LEADERBORD_ID with today's time scope.
			NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(SCORE_LEADERBORD_ID, eLeaderboardTimeScope.TODAY, OnLeaderboardUIClosed);
		}

		#region Call Back
		
		private void OnFinishedAuthentication(bool success, string error)
		{
			Debug.Log("Fenrivel OnFinishedAuthentication error=" + error+ " success="+success);
		}
		
		private void OnAchievementUIClosed(string error)
		{
			Debug.Log("OnAchievementUIClosed error="+error);
		}
		
		private void OnLeaderboardUIClosed(string error)
		{
            Debug.Log("OnLeaderboardUIClosed error=" + error);
		}
				
		private void OnFinishedReportScore(bool result, string error)
		{
			Debug.Log("OnFinishedReportScore Result = " + result + " Error = " + error);	
		}
		
		private void OnFinishReportAchievement(bool result, string error)
		{
			Debug.Log("AchievementReportResult Result = " + result + " Error = " + error);
		}
		#endregion

        readonly string SCORE_LEADERBORD_ID = "com.lorroria.xcitemountainbike.101";

        private bool _initialized = false;
	}
}
