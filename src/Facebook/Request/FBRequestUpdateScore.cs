/*
 * Posts the current user's score to the Graph API and reports the outcome once through a single
 * callback. Starting runs a coroutine that sends a POST to the user's scores edge with the score
 * as form data. The request handle routes the response to the success or error method. Those
 * methods pass null or the error to the callback.
 */
namespace Fenrivel.Facebook.Request
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using global::Facebook.Unity;
    using Fenrivel.Facebook;
    using UnityEngine;
    using Fenrivel.Online;

    public class FBRequestUpdateScore : FBRequestBase
    {
        #region Private Values
        private FBAutomateRequestHandle _requestHandle;
        private FBRequestError          _error;
        private int                     _retryCount;
        #endregion

        #region Private Values
        /// <summary>
        /// Fixed at construction; every request sends this value.
        /// </summary>
        private int _score;
        #endregion

        #region Properties
        public System.Action<FBRequestError?> me_onUpdateScoreCallback { private get; set; }
        #endregion

        #region Constructor
        public FBRequestUpdateScore(int score, FBAutomateRequestHandle requestHandle, FacebookManager facebookManager) : base(facebookManager)
        {
            _requestHandle     = requestHandle;
            // Takes over the handle's callbacks, replacing any already set.
            _requestHandle.me_onFBRequestError = new System.Action<FBRequestError>(OnRequestError);
            _requestHandle.me_onSuccessRequest = new System.Action<global::Facebook.Unity.IGraphResult, System.Collections.Generic.IDictionary<string, object>>(OnSuccessRequest);
            _score             = score;
            _retryCount        = 0;
        }
        #endregion

        #region Override method
        protected override void InternalStartRequest()
        {
            pm_facebookManager.StartCoroutine(Request(0));
        }
        #endregion

        #region Internal Request
        /// <summary>
        /// The start method calls this with zero delay, so the wait loop is skipped and the post
        /// goes out on the first coroutine step.
        /// </summary>
        IEnumerator Request(float delay)
        {
            _retryCount++;
                
            while(delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            Dictionary<string, string> data = new Dictionary<string, string> ();
            data.Add("score",        _score.ToString());
            // The score is sent as its decimal string under the key "score", on the current user's
            // ID.
            pm_facebookManager.API(pm_facebookManager.m_UserID+ "/scores", HttpMethod.POST, _requestHandle.OnFBResultCallBack, data);
        }
        #endregion

        #region FB request fail handling
        /// <summary>
        /// Errors go straight to the callback; nothing here schedules another attempt.
        /// </summary>
        private void OnRequestError(FBRequestError error)
        {
            if(me_onUpdateScoreCallback != null)
            {
                me_onUpdateScoreCallback(error);
            }
        }
        
        private void OnSuccessRequest(IGraphResult result, IDictionary<string, object> jsonDict)
        {
            if(me_onUpdateScoreCallback != null)
            {
                // Null signals success; the response body is not inspected.
                me_onUpdateScoreCallback(null);
            }
        }
        #endregion
    }
}
