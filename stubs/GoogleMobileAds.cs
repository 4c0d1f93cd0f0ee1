// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): no ads are served; a banner that
// loads and an interstitial that shows each print one line with their unit.
using System;

namespace GoogleMobileAds.Api {

	public static class MobileAds {
		public static void Initialize (string appId) { }
	}

	public enum AdPosition { Bottom }

	public class AdSize {
		public static readonly AdSize Banner = new AdSize ();
	}

	public class AdRequest {
		public class Builder {
			public AdRequest Build () { return new AdRequest (); }
		}
	}

	public class BannerView {
		private string m_unit;
		private AdPosition m_position;

		public BannerView (string unit, AdSize size, AdPosition position) {
			m_unit = unit;
			m_position = position;
		}

		public void LoadAd (AdRequest request) { Console.WriteLine ("Ad banner " + m_unit + " at the " + m_position); }
	}

	public class InterstitialAd {
		private string m_unit;
		private bool m_loaded;

		public InterstitialAd (string unit) { m_unit = unit; }
		public void LoadAd (AdRequest request) { m_loaded = true; }

		public void Show () {
			if (m_loaded)
				Console.WriteLine ("Ad interstitial " + m_unit);
		}
	}
}
