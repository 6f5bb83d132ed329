using System;
using System.Collections.Generic;
using Facebook.Unity;

namespace Fenrivel.Facebook
{
    /// <summary>
    /// Takes a Graph API result and hands it to the success or the error action.
    /// </summary>
    public class FBAutomateRequestHandle
    {
        public Action<IGraphResult, IDictionary<string, object>> me_onSuccessRequest;
        public Action<FBRequestError> me_onFBRequestError;

        public void OnFBResultCallBack(IGraphResult result)
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                if (me_onFBRequestError != null)
                {
                    me_onFBRequestError(new FBRequestError(result.Error, "Facebook", (int)EFBRequestErrorType.Unknown));
                }
            }
            else if (me_onSuccessRequest != null)
            {
                me_onSuccessRequest(result, result.ResultDictionary);
            }
        }
    }
}
