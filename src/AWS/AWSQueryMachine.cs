/*
 * Queues game-server queries until SetURL gives the base address, then runs each one as a
 * coroutine on the given behaviour. A query that fails to connect is retried after an exponential
 * back-off. Any other result, success or error, goes to the caller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fenrivel.Config;
using UnityEngine;

namespace Fenrivel.AWS
{
	/// <summary>
	/// Sends the game server's queries: holds them until the server's address is known, then sends
	/// them. A query that could not connect is sent again after an exponential back-off,
	/// at most m_maxRetry times.
	/// </summary>
	public class AWSQueryMachine
	{
		private readonly MonoBehaviour _behaviour;
		private readonly IAWSRetryConfig _retryConfig;
		private string _url;
		private List<Action> _waitingForURL = new List<Action>();

		public AWSQueryMachine(MonoBehaviour behaviour, IAWSRetryConfig retryConfig)
		{
			_behaviour = behaviour;
			_retryConfig = retryConfig;
		}

		public void SetURL(string url)
		{
			// The trailing '/' is trimmed because the command is appended directly to this
			// address.
			_url = url.TrimEnd('/');
			List<Action> waiting = _waitingForURL;
			// The queue is swapped out before replay, so it is left empty. Each replayed Send now
			// finds the address and starts its query.
			_waitingForURL = new List<Action>();
			foreach (Action send in waiting)
			{
				send();
			}
		}

		public void Send(string command, byte[] postData, Dictionary<string, string> headers, Dictionary<string, string> query, Action<WWW> callback)
		{
			if (_url == null)
			{
				// Replays the same call once the address is set.
				_waitingForURL.Add(() => Send(command, postData, headers, query, callback));
				return;
			}
			_behaviour.StartCoroutine(Run(command, postData, headers, query, callback));
		}

		private IEnumerator Run(string command, byte[] postData, Dictionary<string, string> headers, Dictionary<string, string> query, Action<WWW> callback)
		{
			ExponentialBackoff backoff = new ExponentialBackoff(_retryConfig.m_maxCollisionth, _retryConfig.m_collisionTimeSlot);
			for (int retry = 0; ; ++retry)
			{
				WWW answer = null;
				// Each attempt gets its own copy of the query, so anything one request does to it
				// does not reach the next.
				AWSRequest request = new AWSRequest(_url + command, postData, headers, query == null ? null : new Dictionary<string, string>(query), www => answer = www);
				yield return request.StartRequestCoroutine();
				// The callback gets the result of attempt number m_maxRetry at the latest, so
				// m_maxRetry = 2 allows three attempts and two waits.
				if (answer.error != WWWErrorStr.m_couldNotConnect || retry >= _retryConfig.m_maxRetry)
				{
					callback(answer);
					yield break;
				}
				yield return new WaitForSeconds(backoff.IncreaseCollisionAndGetDelay());
			}
		}
	}
}
