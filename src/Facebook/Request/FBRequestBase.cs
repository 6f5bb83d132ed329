namespace Fenrivel.Facebook.Request
{
    /// <summary>
    /// A Graph API request sent through the Facebook manager.
    /// </summary>
    public abstract class FBRequestBase
    {
        protected FacebookManager pm_facebookManager { get; private set; }

        protected FBRequestBase(FacebookManager facebookManager)
        {
            pm_facebookManager = facebookManager;
        }

        public void StartRequest()
        {
            InternalStartRequest();
        }

        protected abstract void InternalStartRequest();
    }
}
