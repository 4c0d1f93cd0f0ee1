using UnityEngine;
using GoogleMobileAds.Api;

public class googleAdmob : MonoBehaviour
{
	/// <summary>
	/// Kept as a field so the banner stays referenced after banner() returns.
	/// </summary>
	private BannerView m_bannerView;

	//unit id
	private const string m_banner = "ca-app-pub-0000000000000000/0000000000";
	private const string m_gameOverAD = "ca-app-pub-0000000000000000/0000000000";


	/// <summary>
	/// The SDK is initialised before the banner is requested, once when the component starts.
	/// </summary>
	void Start()
	{
		// Initialize the Google Mobile Ads SDK.
		MobileAds.Initialize("ca-app-pub-0000000000000000~0000000000");
        banner();
	}

	private void banner()
	{
		// Create a 320x50 banner at the bottom of the screen.
		m_bannerView = new BannerView(m_banner, AdSize.Banner, AdPosition.Bottom);

		AdRequest request = new AdRequest.Builder().Build();
		// Load the banner with the request.
		m_bannerView.LoadAd(request);
	}

	public void ShowImmed()
	{
		InterstitialAd interstitial = new InterstitialAd(m_gameOverAD);

		AdRequest request = new AdRequest.Builder().Build();
		interstitial.LoadAd(request);
		interstitial.Show();
	}

	void Update()
	{

	}
}
