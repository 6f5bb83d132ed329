// Stand-in for the Google Mobile Ads SDK's AdRequest (not the real service): ads are never loaded.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
	/// <summary>
	/// An ad request; only keeps the test device ids it was built with.
	/// </summary>
	public class AdRequest
	{
		private readonly List<string> _testDevices;

		private AdRequest(List<string> testDevices)
		{
			_testDevices = testDevices;
		}

		public class Builder
		{
			private readonly List<string> _testDevices = new List<string>();

			public Builder AddTestDevice(string deviceId)
			{
				_testDevices.Add(deviceId);
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest(new List<string>(_testDevices));
			}
		}
	}
}
