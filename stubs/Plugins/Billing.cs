// Stand-in for the Android in-app billing plug-in (IABAndroid, IABAndroidManager). It is the
// store, and it answers unpaid, at once, inside the call: init reports billing as supported;
// purchaseProduct ends in purchaseFailedEvent; restoreTransactions ends in
// transactionsRestoredEvent with nothing bought.
// It does not talk to any store, check any key, keep any purchase or raise purchaseCancelledEvent
// or transactionRestoreFailedEvent. Nothing makes a purchase succeed except a test's own call to
// IABAndroidManager.SimulatePurchaseSucceeded.
using System;
using UnityEngine;

public class IABAndroid {
	public static void init(string publicKey) {
		IABAndroidManager.RaiseBillingSupported(true);
	}

	public static void purchaseProduct(string productId) {
		IABAndroidManager.RaisePurchaseFailed(productId, "");
	}

	public static void restoreTransactions() {
		IABAndroidManager.RaiseTransactionsRestored();
	}
}

public class IABAndroidManager : MonoBehaviour {
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string, string> purchaseSucceededEvent;
#pragma warning disable 67 // the store stand-in never cancels a purchase or fails a restore
	public static event Action<string, string> purchaseCancelledEvent;
#pragma warning restore 67
	public static event Action<string, string> purchaseFailedEvent;
	public static event Action transactionsRestoredEvent;
#pragma warning disable 67
	public static event Action<string> transactionRestoreFailedEvent;
#pragma warning restore 67

	// For tests only: the store reports productId as bought. The game never calls this.
	public static void SimulatePurchaseSucceeded(string productId) {
		if (purchaseSucceededEvent != null) purchaseSucceededEvent(productId, "");
	}

	internal static void RaiseBillingSupported(bool supported) {
		if (billingSupportedEvent != null) billingSupportedEvent(supported);
	}

	internal static void RaisePurchaseFailed(string productId, string developerPayload) {
		if (purchaseFailedEvent != null) purchaseFailedEvent(productId, developerPayload);
	}

	internal static void RaiseTransactionsRestored() {
		if (transactionsRestoredEvent != null) transactionsRestoredEvent();
	}
}
