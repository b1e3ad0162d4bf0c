/*
 * Singleton that runs in-app purchases through OpenIAB, granting chips on the server once a
 * purchase has been consumed. _Init waits until ServerManager reports the server is initialised,
 * and Init then reads the SKU list and the chip amounts from server binds, maps each SKU and
 * starts OpenIAB. When billing is supported, the inventory is queried and any owned listed SKU is
 * consumed. A successful purchase is consumed too, and each successful consume grants the chips
 * paired with that SKU. The event handlers are attached in OnEnable and detached in OnDisable.
 */
using UnityEngine;
using System.Collections;
using System;
using MiniJSON;
using System.Text;

public class InAppBillingManager : MonoBehaviour
{
	public static InAppBillingManager instance	= null;

	/// <summary>
	/// skuID and getChip are paired by index: consuming skuID[i] grants getChip[i] chips. Both
	/// arrays come from separate '|'-separated binds.
	/// </summary>
	public string[]		skuID;
	public int[]		getChip;

	public string publicKey = string.Empty;
	// -----------------------------------------
	bool _isInitialized = false;
	/// <summary>
	/// Holds the latest billing status text, overwritten by each event handler.
	/// </summary>
	string _label = "";
	OnePF.Inventory _inventory = null;

	//---------------------------------------------------------

	ServerManager SM;

	//------------------------------------------

	public void OnBuy(int id = 0)
	{
		Debug.Log("OnBuy:" + id);

		// Purchases are ignored until billingSupportedEvent sets this flag. An out-of-range id
		// also returns silently: with three SKUs, id 3 does nothing.
		if(!_isInitialized)
			return;

		if(skuID.Length <= id)
			return;

		// The indicator stays shown until purchaseSucceededEvent or purchaseFailedEvent hides it.
		AdManager.ins.DeactiveInterstitial(100f);
		IndicatorManager.instance.Show(gameObject);
		OnePF.OpenIAB.purchaseProduct(skuID[id]);
	}

	// -----------------------------------------
	
	void Start()
	{
		// A second copy destroys itself, so the first instance keeps the static reference.
		if(instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance	= this;
		DontDestroyOnLoad(gameObject);

		StartCoroutine(_Init());

		gameObject.name = GetType().ToString();
	}
	
	// -----------------------------------------
	
	void OnEnable()
	{
		// Listen to all events
		OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
		// Handlers are registered only while the component is enabled, and events raised while it
		// is disabled are not received.
		OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}
	
	// -----------------------------------------
	
	void OnDisable()
	{
		// Remove all event handlers
		OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}

	//---------------------------------------------------------

	private IEnumerator _Init()
	{
		SM = ServerManager.instance;

		// Polls every 0.1 seconds, because the binds read in Init are only usable once the server
		// is initialised.
		while(!SM.isServerInited)
			yield return new WaitForSeconds(0.1f);

		Init();
	}

	void Init()
	{
		publicKey = VelriNex.Server.GetBind("iab_public_key");
		Debug.Log("publicKey: " + publicKey);

		string skuIDList =
			VelriNex.Server.GetBind("iab_sku_id");
		// An empty SKU or chip list ends setup before OpenIAB.init, so _isInitialized stays false
		// and OnBuy stays a no-op.
		if(skuIDList == string.Empty)
			return;

		string getCampList =
			VelriNex.Server.GetBind("iab_get_chip");
		if(getCampList == string.Empty)
			return;

		// "|"[0] is the char '|'. For example, "100|550|1200" gives getChip {100, 550, 1200}, and
		// any entry that fails to parse stays 0.
		string[] list	= getCampList.Split("|"[0]);
		getChip			= new int[list.Length];
		for(var i = 0; i < list.Length; i++)
			int.TryParse(list[i], out getChip[i]);

		skuID = skuIDList.Split("|"[0]);

		// Map the SKUs for the Android and iOS stores.
		for(var i = 0; i < skuID.Length; i++)
		{
			Debug.Log(skuID[i]);

			// Each SKU maps to the same identifier on both the Google and iOS stores.
			OnePF.OpenIAB.mapSku(skuID[i], OnePF.OpenIAB_Android.STORE_GOOGLE, skuID[i]);
			OnePF.OpenIAB.mapSku(skuID[i], OnePF.OpenIAB_iOS.STORE, skuID[i]);
		}

		OnePF.Options options = new OnePF.Options();
		options.checkInventoryTimeoutMs = 60 * 1000;
		options.discoveryTimeoutMs = 60 * 1000;
		// The automatic inventory check is off; billingSupportedEvent queries the inventory
		// explicitly instead.
		options.checkInventory = false;
		options.storeKeys = new System.Collections.Generic.Dictionary<string, string> {{OnePF.OpenIAB_Android.STORE_GOOGLE, publicKey}};
		options.storeSearchStrategy = OnePF.SearchStrategy.INSTALLER_THEN_BEST_FIT;
		OnePF.OpenIAB.init(options);
	}
	
	// -----------------------------------------
	// Billing supported events
	
	void billingSupportedEvent()
	{
		_isInitialized = true;
		Debug.Log("billingSupportedEvent");
		// Querying after support is confirmed lets queryInventorySucceededEvent consume purchases
		// that were owned but never consumed.
		OnePF.OpenIAB.queryInventory(skuID);
	}
	
	void billingNotSupportedEvent(string error)
	{
		Debug.Log("billingNotSupportedEvent: " + error);
	}
	
	// -----------------------------------------
	// Querying of purchases
	
	void queryInventorySucceededEvent(OnePF.Inventory inventory)
	{
		Debug.Log("queryInventorySucceededEvent: " + inventory);
		if(inventory != null)
		{
			_label = inventory.ToString();
			_inventory = inventory;
		
			if (_inventory != null)
			{
				for (int i=0; i<skuID.Length; i++)
				{
					if (_inventory.HasPurchase(skuID[i]))
					{
						// Each consume here goes through consumePurchaseSucceededEvent, so these
						// leftover purchases also grant chips.
						OnePF.OpenIAB.consumeProduct(_inventory.GetPurchase(skuID[i]));
					}
				}
			}
		}
	}
	
	void queryInventoryFailedEvent(string error)
	{
		Debug.Log("queryInventoryFailedEvent: " + error);
		_label = error;
	}
	
	// -----------------------------------------
	// Purchases
	
	void purchaseSucceededEvent(OnePF.Purchase purchase)
	{
		// The delay passed here is 1, where OnBuy passed 100 before opening the store.
		AdManager.ins.DeactiveInterstitial(1f);
		IndicatorManager.instance.Hide(gameObject);
		Debug.Log("purchaseSucceededEvent: " + purchase);
		_label = "PURCHASED:" + purchase.ToString();
		// Chips are granted only after the consume succeeds, not at purchase time.
		OnePF.OpenIAB.consumeProduct(purchase);
	}
	
	void purchaseFailedEvent(int errorCode, string errorMessage)
	{
		AdManager.ins.DeactiveInterstitial(1f);
		IndicatorManager.instance.Hide(gameObject);
		Debug.Log("purchaseFailedEvent: " + errorMessage);
		_label = "Purchase Failed: " + errorMessage;
	}
	
	// -----------------------------------------
	// Consume
	
	void consumePurchaseSucceededEvent(OnePF.Purchase purchase)
	{
		Debug.Log("consumePurchaseSucceededEvent: " + purchase);
		_label = "CONSUMED: " + purchase.ToString();

		int num = 0;
		// Linear search for the purchased SKU. When the loop ends with num equal to skuID.Length,
		// no entry matched.
		for(num = 0; num < skuID.Length; num++)
		{
			if(purchase.Sku == skuID[num])
				break;
		}

		// An unknown SKU is logged and grants nothing. Otherwise getChip[num] is sent to ChipAPI
		// and the purchase is reported by SKU.
		if(num == skuID.Length)
		{
			Debug.Log("NotFound:" + purchase.Sku);
			return;
		}

		// チップ付与.
		ServerManager.instance.ChipAPI("iab", getChip[num], (res) => {
			// サーバーチップ付与確認.
		});
		// 購入報.
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.buy(purchase.Sku);
	}

	void consumePurchaseFailedEvent(string error)
	{
		Debug.Log("consumePurchaseFailedEvent: " + error);
		_label = "Consume Failed: " + error;
	}

	/// <summary>
	/// Gets the transaction ID.
	/// </summary>
	/// <returns>The transaction ID.</returns>
	/// <param name="receipt">Receipt.</param>
	private string GetTransactionID(string receipt)
	{
		// 先頭と末尾の特定の文字を削除する.
		string data		= Encoding.UTF8.GetString(Convert.FromBase64String(receipt));
		// Turns the decoded text, written as key = value; pairs, into JSON-like key: value, pairs
		// that MiniJSON can parse. Line breaks are dropped and a trailing ",}" is closed up.
		data = data.Replace("\r", "").Replace("\n", "").Replace("=", ":").Replace(";", ",").Replace(",}", "}");
		
		// デコードしたjson文字列を辞書に変換.
		var dic			= Json.Deserialize(data) as System.Collections.Generic.Dictionary<string, object>;
		
		// JSONデータはハッシュの中にハッシュがある.
		var payload = dic["purchase-info"].ToString().Replace(":", "=");
		
		// デコードしたjson文字列を辞書に変換.
		data			= Encoding.UTF8.GetString(Convert.FromBase64String(payload));
		// The inner purchase-info value is itself base64 text in the same key = value; form, so it
		// gets the same rewrite before transaction-id is read.
		data = data.Replace("\r", "").Replace("\n", "").Replace("=", ":").Replace(";", ",").Replace(",}", "}");
		var payloadDic	= Json.Deserialize(data) as System.Collections.Generic.Dictionary<string, object>;
		
		// JSONデータはハッシュの中にハッシュがあるため抜く.
		return payloadDic["transaction-id"].ToString();
	}
}
