// Stand-in for the Prime31 plugins for Google Play billing (IAP) and Flurry analytics; they are not rebuilt.
// The store answers unpaid: its catalogue and its purchases are empty unless a test's own call fills them.
// Analytics events are printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prime31 {
	public class IAPProduct {
		public string productId;
		public string price;
	}
	
	public class GooglePurchase {
		public string productId;
	}
	
	public static class IAP {
		public static readonly List<IAPProduct> catalogue = new List<IAPProduct>();
		public static readonly List<GooglePurchase> androidPurchasedItems = new List<GooglePurchase>();
		
		public static void init(string publicKey) { }
		
		//Calls back with the products of the catalogue whose ids were asked for.
		public static void requestProductData(string[] androidSkus, string[] skus, Action<List<IAPProduct>> productsReceived) {
			productsReceived(catalogue.Where(product => androidSkus.Contains(product.productId) || skus.Contains(product.productId)).ToList());
		}
	}
	
	public static class FlurryAnalytics {
		public static void startSession(string apiKey, bool option) { }
		
		public static void logEvent(string eventName, Dictionary<string, string> parameters = null) {
			Console.WriteLine("Analytics event: " + eventName + (parameters == null ? string.Empty : " " + string.Join(", ", parameters)));
		}
	}
}
