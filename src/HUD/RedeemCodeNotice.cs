using System;
using System.Collections.Generic;
using Fenrivel.AWS;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
using Fenrivel.HUD.RedeemCode;
using Fenrivel.Online;
using JsonFx.Json;

namespace Fenrivel.HUD
{
	/// <summary>
	/// Sends a redeem code to the game server and reports its answer ("Success", "Used", "Invalid",
	/// or the error) through m_OnRedeemCodeResponse. The diamonds a code gives are credited at once
	/// and shown in a RedeemItemPopUp once no loading screen or other popup is up.
	/// </summary>
	public class RedeemCodeNotice
	{
		public Action<string> m_OnRedeemCodeResponse;

		private PopupManager _popupManager;
		private Loading.LoadingSceneHUD _loadingSceneHUD;
		private List<int> _pendingDiamonds = new List<int>();

		public RedeemCodeNotice(PopupManager popupManager, Loading.LoadingSceneHUD loadingSceneHUD)
		{
			_popupManager = popupManager;
			_loadingSceneHUD = loadingSceneHUD;
		}

		/// <summary>
		/// With silent set, the answer is not reported; a reward still shows.
		/// </summary>
		public void RequestRedeemCode(string code, bool silent)
		{
			GameOnlineManager gameOnlineManager = ApplicationFactory.GetGameOnlineManager();
			Dictionary<string, string> args = new Dictionary<string, string>();
			args["user_id"] = gameOnlineManager.m_gameUserID;
			args["access_token"] = gameOnlineManager.GetSessionToken();
			args["code"] = code;
			ApplicationFactory.GetAWSElasticBeanStalk().API("/redeemCode", args, res => OnRedeemCodeAnswer(res, silent));
		}

		private void OnRedeemCodeAnswer(AWSElasticReponse res, bool silent)
		{
			string result = res.m_error;
			if (string.IsNullOrEmpty(result))
			{
				Dictionary<string, object> answer = JsonReader.Deserialize(res.m_text) as Dictionary<string, object>;
				result = answer["Result"] as string;
				if (result == "Success")
				{
					int diamonds = Convert.ToInt32(answer["Diamond"]);
					ApplicationFactory.GetLocalPlayerProfile().AddCoins(0, (uint)diamonds);
					ApplicationFactory.GetLocalPlayerProfile().SaveProfile();
					_pendingDiamonds.Add(diamonds);
				}
			}
			if (!silent && m_OnRedeemCodeResponse != null)
			{
				m_OnRedeemCodeResponse(result);
			}
		}

		public void Update()
		{
			if (_pendingDiamonds.Count > 0 && (_loadingSceneHUD == null || !_loadingSceneHUD.m_isLoading) && !_popupManager.IsShowAnyPopup())
			{
				_popupManager.ShowPopup(typeof(RedeemItemPopUp), string.Format(GameLocalizationManager.GetTranslateText("DiamondPack"), _pendingDiamonds[0]), "diamond_pack2");
				_pendingDiamonds.RemoveAt(0);
			}
		}
	}
}
