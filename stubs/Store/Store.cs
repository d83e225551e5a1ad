// Stand-in for the app store's billing, which can't be had here. Every purchase is answered unpaid
// and no store price is known; only a test's own call (PayNextPurchase) makes the next purchase of
// a product succeed.
using System;
using System.Collections.Generic;

namespace Store
{
	public static class AppStore
	{
		static readonly HashSet<string> paidNext = new HashSet<string>();

		/// <summary>For tests only: the next purchase of this product is answered paid.</summary>
		public static void PayNextPurchase(string productId) { paidNext.Add(productId); }

		/// <summary>A new start of the engine: payments left unused are gone.</summary>
		internal static void Reset() { paidNext.Clear(); }

		/// <summary>The store's price of a product, in the buyer's currency: none is known here.</summary>
		public static string GetPrice(string productId) { return string.Empty; }

		/// <summary>Asks the store to sell a product; done is told whether it was paid.</summary>
		public static void Purchase(string productId, Action<bool> done)
		{
			bool paid = paidNext.Remove(productId);
			UnityEngine.Debug.Log("Store: " + productId + (paid ? " paid" : " not paid"));
			done(paid);
		}
	}
}
