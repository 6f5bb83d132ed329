// Stand-in for the Google Mobile Ads SDK's AdSize (not the real service). AdPosition is in src/GoogleMobileAds/Api/BaseInAppPurchase.cs.
namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50, false);
		public static readonly AdSize SmartBanner = new AdSize(0, 0, true);

		private AdSize(int width, int height, bool isSmartBanner)
		{
			Width = width;
			Height = height;
			IsSmartBanner = isSmartBanner;
		}

		public int Width { get; private set; }

		public int Height { get; private set; }

		public bool IsSmartBanner { get; private set; }
	}
}
