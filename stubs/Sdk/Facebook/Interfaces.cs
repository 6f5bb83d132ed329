// Stand-in for Facebook SDK interfaces missing from src (not the real service).
namespace Facebook.Unity
{
	/// <summary>
	/// Result of an app invite. Nothing beyond IResult.
	/// </summary>
	public interface IAppInviteResult : IResult
	{
	}

	/// <summary>
	/// Base of the SDK's platform interfaces (IMobileFacebook); FB calls the stand-in directly.
	/// </summary>
	public interface IFacebook
	{
	}

	/// <summary>
	/// Base of the SDK's reply-message handlers. The stand-in answers directly and sends no messages.
	/// </summary>
	public interface IFacebookCallbackHandler
	{
	}
}
