using System;
using System.Collections.Generic;
using System.Text;
using Fenrivel.Config;
using JsonFx.Json;

namespace Fenrivel.AWS
{
	/// <summary>
	/// Client of the game's server, a web app whose address comes from the server status file.
	/// A command is sent to "server URL + command" with its arguments in the query string, and as a
	/// POST when it carries a JSON body. An answer whose errCode names an EAuthorizeError raises
	/// me_onAuthorizeError.
	/// </summary>
	public class AWSElasticBeanStalk
	{
		private readonly AWSQueryMachine _queryMachine;

		public event D_OnAuthorizeError me_onAuthorizeError;

		public AWSElasticBeanStalk(AWSConfig config, AWSMonoBehaviour behaviour)
		{
			_queryMachine = new AWSQueryMachine(behaviour, config);
		}

		public void SetResolvedURL(string url)
		{
			_queryMachine.SetURL(url);
		}

		public void API(string command, Action<AWSElasticReponse> callback)
		{
			API(command, null, null, callback);
		}

		public void API(string command, Dictionary<string, string> args, Action<AWSElasticReponse> callback)
		{
			API(command, args, null, callback);
		}

		public void API(string command, Dictionary<string, string> args, Dictionary<string, object> body, Action<AWSElasticReponse> callback)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			byte[] postData = null;
			if (body != null)
			{
				headers["Content-Type"] = "application/json";
				postData = Encoding.UTF8.GetBytes(JsonWriter.Serialize(body));
			}
			_queryMachine.Send(command, postData, headers, args, www =>
			{
				AWSElasticReponse response = new AWSElasticReponse(www);
				EAuthorizeError authorizeError;
				if (me_onAuthorizeError != null && Enum.TryParse(response.m_errCode, out authorizeError) && authorizeError != EAuthorizeError.NONE)
				{
					me_onAuthorizeError(command, authorizeError);
				}
				if (callback != null)
				{
					callback(response);
				}
			});
		}
	}
}
