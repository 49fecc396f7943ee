/*
 * Connects the Android in-app billing plugin to the stage-select screen. Plugin events become
 * alert messages, and a successful purchase unlocks the full version. Initialize must run before
 * purchases. The billingSupportedEvent result decides whether purchase and restore requests reach
 * the plugin. A restore starts a ten-second watchdog in Update that reports failure unless a
 * purchase success arrives first.
 */
using UnityEngine;

public class InAppBillingManager : MonoBehaviour
{
	public GameObject root;

	/// <summary>
	/// Stops a repeat Initialize call from initialising the plugin a second time.
	/// </summary>
	bool isInit = false;
	/// <summary>
	/// The restore watchdog is active while this is set, and restoreCheckTimer counts the seconds
	/// since the restore completed.
	/// </summary>
	bool restoreChecking = false;
	float restoreCheckTimer = 0.0f;
	bool isBillingSurpported = false;

	void OnEnable()
	{
	    IABAndroidManager.billingSupportedEvent += billingSupportedEvent;
	    IABAndroidManager.purchaseSucceededEvent += purchaseSucceededEvent;
	    IABAndroidManager.purchaseCancelledEvent += purchaseCancelledEvent;
	    IABAndroidManager.purchaseFailedEvent += purchaseFailedEvent;
	    IABAndroidManager.transactionsRestoredEvent += transactionsRestoredEvent;
	    IABAndroidManager.transactionRestoreFailedEvent += transactionRestoreFailedEvent;
	}
	
	void OnDisable()
	{
	    IABAndroidManager.billingSupportedEvent -= billingSupportedEvent;
	    IABAndroidManager.purchaseSucceededEvent -= purchaseSucceededEvent;
	    IABAndroidManager.purchaseCancelledEvent -= purchaseCancelledEvent;
	    IABAndroidManager.purchaseFailedEvent -= purchaseFailedEvent;
	    IABAndroidManager.transactionsRestoredEvent -= transactionsRestoredEvent;
	    IABAndroidManager.transactionRestoreFailedEvent -= transactionRestoreFailedEvent;
	}
	
	void Update()
	{
		if (restoreChecking)
		{
			restoreCheckTimer += Time.deltaTime;
			// No purchase success arrived within ten seconds of the restore, so the user is told
			// it failed. The flag is cleared so the alert appears only once.
			if (restoreCheckTimer >= 10.0f)
			{
				restoreChecking = false;
				root.GetComponent<StageSelectSceneScript>().OpenAlertWindow("Purchase could not be completed.");
			}
		}
	}
	
	void billingSupportedEvent( bool isSupported )
	{
		Debug.Log("billingSupportedEvent: " + isSupported);
		if (isSupported) {
			isBillingSurpported = true;
		}
		else {
			isBillingSurpported = false;
			root.GetComponent<StageSelectSceneScript>().OpenAlertWindow("Billing not surpported");
		}
	}
	
	void purchaseSucceededEvent( string productId, string developerPayload )
	{
		Debug.Log( "purchaseSucceededEvent: " + productId + ", payload: " + developerPayload );
		// A restored purchase arrives through this event too, so clearing the flag here stops the
		// watchdog from reporting a false failure.
		restoreChecking = false;
		root.GetComponent<StageSelectSceneScript>().UnlockFullVersion();
		root.GetComponent<StageSelectSceneScript>().OpenAlertWindow("Purchase be completed.");
	}
	
	void purchaseCancelledEvent( string productId, string developerPayload )
	{
		Debug.Log( "purchaseCancelledEvent: " + productId + ", payload: " + developerPayload );
		root.GetComponent<StageSelectSceneScript>().OpenAlertWindow("Purchase cancelled.");
	}
	
	void purchaseFailedEvent( string productId, string developerPayload )
	{
		Debug.Log( "purchaseFailedEvent: " + productId + ", payload: " + developerPayload );
		root.GetComponent<StageSelectSceneScript>().OpenAlertWindow("Purchase failed.");
	}
	
	void transactionsRestoredEvent()
	{
		Debug.Log( "transactionsRestoredEvent" );
		// A finished restore does not unlock anything by itself; it only starts the ten-second
		// wait for a purchase success.
		restoreChecking = true;
		restoreCheckTimer = 0.0f;
	}
	
	void transactionRestoreFailedEvent( string error )
	{
		Debug.Log( "transactionRestoreFailedEvent: " + error );
		root.GetComponent<StageSelectSceneScript>().OpenAlertWindow("Restore failed.");
	}

	public void Initialize()
	{
		if (isInit == false)
		{
			string key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
			IABAndroid.init( key );
			isInit = true;
		}
	}
	
	public void BuyFullVersion()
	{
		// The editor has no billing service, so a purchase always shows the cancelled alert there.
		if (Application.isEditor)
		{
			root.GetComponent<StageSelectSceneScript>().OpenAlertWindow("Purchase cancelled.");
		}
		else
		{
			if (isBillingSurpported)
				IABAndroid.purchaseProduct( "badboysfullversion" );
			else
			{
				// Debug builds try the purchase even when billing support was not reported, so the
				// plugin can be tested.
				if (Debug.isDebugBuild)
				{
					IABAndroid.purchaseProduct( "badboysfullversion" );
				}
				else
				{
					root.GetComponent<StageSelectSceneScript>().OpenAlertWindow("Billing not surpported.");
				}
			}
		}
	}
	
	public void RequestTransactionRestore()
	{
		if (Application.isEditor)
		{
			// In the editor, a restore unlocks the full version at once, without using the plugin.
			root.GetComponent<StageSelectSceneScript>().UnlockFullVersion();
			root.GetComponent<StageSelectSceneScript>().OpenAlertWindow("Purchase be completed.");
		}
		else
		{
			if (isBillingSurpported)
				IABAndroid.restoreTransactions();
			else
			{
				if (Debug.isDebugBuild)
				{
					IABAndroid.restoreTransactions();
				}
				else
				{
					root.GetComponent<StageSelectSceneScript>().OpenAlertWindow("Billing not surpported.");
				}
			}
		}
	}
}
