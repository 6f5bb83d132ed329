/*
 * Fetches the app's score list through the Graph API and turns it into ranked score rows. Starting
 * runs a coroutine that sends a GET for the scores with the score and user fields. The shared
 * request handle routes the response to either the success method or the error method. Errors lead
 * to at most three attempts in all, with a one-second wait before each retry, and then the error
 * is reported. On success each entry becomes a row with a tie-aware rank and no picture.
 */
namespace Fenrivel.Facebook.Request
{
    using System.Collections;
    using System.Collections.Generic;
    using global::Facebook.Unity;
    using Fenrivel.Facebook;
    using Fenrivel.Online;
    using UnityEngine;


    public class FBRequestScores : FBRequestBase
    {
        #region Private Values
        private List<OnlineScoreObj> _noProfilePictureScores;
        /// <summary>
        /// Counts the attempts made so far; it is incremented at the start of every attempt,
        /// including the first.
        /// </summary>
        private int _retryCount;
        private FBAutomateRequestHandle _requestHandle;
        #endregion
        #region Properties
        public D_OnFinishRequestScores md_onFinishRequestScores { private get; set; }
        #endregion

        #region Constructor
        public FBRequestScores(FacebookManager facebookManager, FBAutomateRequestHandle requestHandle) : base(facebookManager)
        {
            _retryCount = 0;
            _requestHandle = requestHandle;
            // Replaces any callbacks already on the handle, so its results reach only this
            // request.
            _requestHandle.me_onSuccessRequest = new System.Action<IGraphResult, IDictionary<string, object>>(OnSuccessRequest);
            _requestHandle.me_onFBRequestError = new System.Action<FBRequestError>(OnFBRequestError);
        }
        #endregion

        #region Call Back
        private bool ShouldWeRetryAgain()
        {
            // Because the count is incremented before each attempt, it reads 1 and 2 after the
            // first two failures, so a retry follows. After the third failure it reads 3 and the
            // error is reported.
            return _retryCount < 3;
        }
        #endregion

        #region Override
        protected override void InternalStartRequest()
        {
            pm_facebookManager.StartCoroutine(InternalRequest(0));
        }
        #endregion

        #region Internal Request
        IEnumerator InternalRequest(float delay)
        {
            _retryCount++;
            // The wait is measured in Time.deltaTime, one frame per step, so it counts scaled game
            // time.
            while(delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }
            pm_facebookManager.API(string.Format("{0}/scores?{1}&access_token={2}", pm_facebookManager.m_AppID, "fields=score,user", pm_facebookManager.m_AccessToken), HttpMethod.GET, _requestHandle.OnFBResultCallBack);
        }
        private void OnFBRequestError(FBRequestError error)
        {
            if(ShouldWeRetryAgain() == true)
            {
                // A retry waits one second before calling the API again.
                pm_facebookManager.StartCoroutine(InternalRequest(1));
            }
            else
            {
                if (md_onFinishRequestScores != null)
                {
                    md_onFinishRequestScores(error, null);
                }
            }
        }

        private void OnSuccessRequest(IGraphResult result, IDictionary<string, object> jsonDict)
        {
            // Parsing happens only when a listener is set.
            if (md_onFinishRequestScores != null)
            {
                // Expects the "data" entry to be an array of objects, each holding a "score" and a
                // "user" object with "name" and "id".
                object[] array = jsonDict["data"] as object[];
                _noProfilePictureScores = new List<OnlineScoreObj>();
                
                int rank                  = 1;
                int lastScore               = int.MinValue;
                
                for (int i = 0; i < array.Length; i++)
                {
                    Dictionary<string, object> dict = array[i] as Dictionary<string, object>;
                    
                    int score                       = System.Convert.ToInt32(dict["score"]);
                    Dictionary<string, object> user = dict["user"] as Dictionary<string, object>;
                    string name                     = user["name"] as string;
                    string id                       = user["id"] as string;
                     
                    // Equal scores share a rank, and a lower score jumps to its 1-based position.
                    // For scores 100, 90, 90, 80 the ranks are 1, 2, 2, 4. At i=1, 90 is below
                    // 100, so rank becomes 2. At i=2 the tie keeps 2. At i=3, 80 is below 90, so
                    // rank becomes 4.
                    if ((lastScore > score) && (rank != (i + 1)))
                    {
                        rank = i + 1;
                    }
                    // The last argument is null, so the rows carry no picture.
                    OnlineScoreObj thisRow = new OnlineScoreObj(score, rank, id, name, null);
                    lastScore = score;

                    _noProfilePictureScores.Add(thisRow);
                }
                md_onFinishRequestScores(null, _noProfilePictureScores);
            }
        }
        #endregion
    }
}
