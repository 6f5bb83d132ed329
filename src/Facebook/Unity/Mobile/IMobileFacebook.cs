using Facebook.Unity.Mobile.Android;

namespace Facebook.Unity.Mobile
{
    using System;

    /// <summary>
    /// Mobile-only additions on top of IFacebook: app invites, deferred app links and the share
    /// dialog mode.
    /// </summary>
    internal interface IMobileFacebook : IFacebook
    {
        /// <summary>
        /// Settable, so callers can switch between the ShareDialogMode values at run time.
        /// </summary>
        ShareDialogMode ShareDialogMode { get; set; }

        /// <summary>
        /// Initiates an app invite.
        /// </summary>
        /// <param name="appLinkUrl">App link url.</param>
        /// <param name="previewImageUrl">Preview image url.</param>
        /// <param name="callback">callback, called on completion.</param>
        void AppInvite(
            Uri appLinkUrl,
            Uri previewImageUrl,
            FacebookDelegate<IAppInviteResult> callback);

        /// <summary> Fetch DeferredAppLink data. This is usually used to get the
        /// App Link data used to send the user to the app after they have clicked on a Mobile
        /// web app link install ads (app-only campaign) for your application.
        /// 
        /// This should be called on app startup.</summary>
        /// <param name="callback"> FacebookDelegate callback to call once the Deferred App
        /// Link is fetched.</param>
        void FetchDeferredAppLink(FacebookDelegate<IAppLinkResult> callback);
    }
}
