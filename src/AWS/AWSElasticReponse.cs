using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace Fenrivel.AWS
{
	/// <summary>
	/// The game server's answer: m_error is null on success; on failure the server's JSON body
	/// {"errCode": ..., "errMsg": ...} fills m_errCode and m_errMsg when it has them.
	/// </summary>
	public class AWSElasticReponse
	{
		public string m_error;
		public string m_text;
		public string m_errCode;
		public string m_errMsg;

		public AWSElasticReponse(WWW www)
		{
			m_error = www.error;
			m_text = www.text;
			if (!string.IsNullOrEmpty(m_error))
			{
				Dictionary<string, object> body = null;
				try
				{
					body = JsonReader.Deserialize(m_text) as Dictionary<string, object>;
				}
				catch (System.Exception)
				{
				}
				if (body != null)
				{
					body.TryGetValue<string>("errCode", ref m_errCode);
					body.TryGetValue<string>("errMsg", ref m_errMsg);
				}
			}
		}
	}
}
