using UnityEngine;

using GoogleMobileAds.Api;

/// <summary>
/// Debug screen with buttons to request and show a test banner and a test interstitial.
/// </summary>
public class TestAdmobBanner : MonoBehaviour{

	private BannerView _bannerView;
	private InterstitialAd _interstitialAd;

	private bool hasInterstitial ;
	private bool hasBanner ;
	
	void Start () {
	
	}
	
	private void RequestInterstitial() {
		print ("1 Fenrivel RequestInterstitial() ");
		// Only one interstitial is ever requested. Once the ad object exists, later presses are
		// ignored, even after it has been shown.
		if (_interstitialAd == null) {
			string deviceID = SystemInfo.deviceUniqueIdentifier;
			Debug.Log("Fenrivel SetInterstitail !!!!  DeviceID = " + deviceID);
			
			// Initialize an InterstitialAd.
			_interstitialAd = new InterstitialAd ("ca-app-pub-0000000000000000/0000000000");
			
			// hasInterstitial is only ever set to true, so the label does not drop back after the
			// ad is shown.
			_interstitialAd.AdLoaded += (sender, args) => {
				
				hasInterstitial = true;
				Debug.Log("Fenrivel InterstitialAd SuccessLoad Sender = " + sender.ToString() + " ARGS = " + args.ToString());
				
			}; 


			_interstitialAd.AdFailedToLoad+= (sender, args) => {
				Debug.Log("Sender InterstitialAd SuccessLoad Sender = " + sender.ToString() + " ARGS = " + args.ToString());

			}; 

			// Test devices are listed so that these devices receive test ads. The current device's
			// Android ID is added as well.
			AdRequest request = new AdRequest.Builder().AddTestDevice("3FB01C547C93BB6F").AddTestDevice("350DACBE003E3BCB").AddTestDevice("4D00B8E646288075").AddTestDevice(GetAndroidDeviceID()).Build();
			
			
			// Load the interstitial with the request.
			_interstitialAd.LoadAd(request);
			
		} else {
			print ("RequestInterstitial() ignored because interstitial ad is already requested");
		}
		
	}

	private void ShowInterstitial(){
		print ("1 Fenrivel ShowInterstitial() ");
		if (_interstitialAd != null){
			print ("2 Fenrivel ShowInterstitial() ");
			if (_interstitialAd.IsLoaded ()) {
				print ("3 Fenrivel ShowInterstitial() ");
				_interstitialAd.Show ();	
			}else{
				print("Fenrivel Interstitial is not ready yet.");
			}
			
		}else{
			print ("Fenrivel ShowInterstitial() ignored because interstitial ad is not requested");
		}
	}

	/// <summary>
	/// Reads Settings.Secure.ANDROID_ID through JNI. This only works on an Android player.
	/// </summary>
	private string GetAndroidDeviceID() {
		string res = "UnusedID";
#if UNITY_ANDROID && !UNITY_EDITOR
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
		AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
		res = secure.CallStatic<string> ("getString", contentResolver, "android_id");
#endif
		Debug.Log("Fenrivel GetAndroidDeviceID = " + res);		
		return res;
	}

	private void RequestBanner() {
		if (_bannerView == null) {
			string deviceID = SystemInfo.deviceUniqueIdentifier;
			
			Debug.Log("Fenrivel SetUpBanner !!!!  DeviceID = " + deviceID);
			
			// Create a 320x50 banner at the top of the screen
			_bannerView = new BannerView("ca-app-pub-0000000000000000/1111111111", AdSize.Banner, AdPosition.Top);
			Debug.LogFormat("Fenrivel SetUpBanner !!!!  BannerAdID = {0}","ca-app-pub-0000000000000000/1111111111");
			AdRequest request = new AdRequest.Builder().AddTestDevice("3FB01C547C93BB6F").AddTestDevice("350DACBE003E3BCB").AddTestDevice("4D00B8E646288075").AddTestDevice(GetAndroidDeviceID()).Build();

			// The event handlers are attached after LoadAd, so an event raised before the handlers
			// are attached is not seen.
			_bannerView.LoadAd(request);
			
			// Register for ad events.
			_bannerView.AdFailedToLoad += (sender, args) => {
				
				Debug.Log("Fenrivel FailedLoad Sender = " + sender.ToString() + " ARGS = " + args.Message);
				
			}; 
			
			
			_bannerView.AdLoaded += (sender, args) => {
				Debug.Log("Sender SuccessLoad Sender = " + sender.ToString() + " ARGS = " + args.ToString());
				hasBanner = true;
				
			}; 
			
			
		}

	}


	private void ShowBanner(){
		if (_bannerView != null) {
			_bannerView.Show ();
		}
	}
	
	void OnGUI() {
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;

		// Scales the GUI to fit a 240×210 design area, capped at 4×. On a 1080×1920 screen, f =
		// min(4, 4.5, 9.14) = 4, so buttons are 1080/4 − 30 = 240 units wide.
		float f = Mathf.Min(4, Mathf.Min(screenWidth / 240, screenHeight / 210));
		GUI.matrix = Matrix4x4.Scale(new Vector3(f, f, 1));
		float w = (int)(screenWidth / f) - 30;


		GUILayout.Label("Interstitial Ad Ready: " + hasInterstitial);
		if (GUILayout.Button("Request Interstitial", GUILayout.Width(w)))
		{
			RequestInterstitial();
		}
		if (GUILayout.Button("Show Interstitial", GUILayout.Width(w)))
		{
			ShowInterstitial();
		}
		GUILayout.Label("Banner Ready: " + hasBanner);
		if (GUILayout.Button("Request Banner", GUILayout.Width(w)))
		{
			RequestBanner();
		}
		if (GUILayout.Button("Show Banner", GUILayout.Width(w)))
		{
			ShowBanner();
		}

	}





}
