// Stand-in for Facebook SDK interfaces missing from src (not the real service).
using System.Collections.Generic;

namespace Facebook.Unity
{
	/// <summary>
	/// Result of an app invite. Nothing beyond IResult.
	/// </summary>
	public interface IAppInviteResult : IResult
	{
	}

	/// <summary>
	/// The calls FB forwards to the platform implementation; here the stand-in implements it.
	/// </summary>
	public interface IFacebook
	{
		bool Initialized { get; }

		bool LoggedIn { get; }

		void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity);

		void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback);

		void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback);

		void LogOut();

		void API(string query, HttpMethod method, IDictionary<string, string> formData, FacebookDelegate<IGraphResult> callback);

		void AppRequest(string message, OGActionType? actionType, string objectId, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback);

		void ActivateApp(string appId);
	}

	/// <summary>
	/// Receives the platform's raw reply messages. The stand-in answers directly and sends no messages.
	/// </summary>
	public interface IFacebookCallbackHandler
	{
		void OnInitComplete(string message);

		void OnLoginComplete(string message);

		void OnLogoutComplete(string message);
	}
}
