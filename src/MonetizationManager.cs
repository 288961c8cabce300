/*
 * Keeps one persistent billing manager that listens to Unibiller's events, turns completed or
 * restored purchases into in-game rewards, and decides when an advertisement may show. Awake keeps
 * the first instance across scene loads, destroys later copies, and starts the biller. purchase
 * asks the biller to buy, and the completion event calls FullFillment. FullFillment updates
 * StateManager, saves it, and sends BuyConfirmed to the scene object tagged manager. The two
 * static id arrays are parallel, pairing each store product with a URL entry by index.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Advertisements; //needed to show ad
using Unibill;
using Facebook.MiniJSON;
using System;


public class MonetizationManager : MonoBehaviour 
{

	//*************************************************************************
	public const string productid_wordsgalaxies="com.evteto.superpuzzlegalaxy.wordsgalaxies";
	public const string productid_survivalkit = "com.evteto.superpuzzlegalaxy.survivalkit";
	public const string productid_builderkit = "com.evteto.superpuzzlegalaxy.builderkit";
	public const string productid_deluxekit = "com.evteto.superpuzzlegalaxy.deluxekit";

	public const string productid_facebook_wordsgalaxies="superpuzzlegalaxy.parseapp.com/wordsgalaxies.html";
	public const string productid_facebook_survivalkit = "superpuzzlegalaxy.parseapp.com/survivalkit.html";
	public const string productid_facebook_builderkit = "superpuzzlegalaxy.parseapp.com/builderkit.html";
	public const string productid_facebook_deluxekit = "superpuzzlegalaxy.parseapp.com/deluxekit.html";

	/// <summary>
	/// Index i here matches index i in producturls. The two conversion methods rely on this, so
	/// both arrays must keep the same order and length.
	/// </summary>
	private static string[] productids = { productid_wordsgalaxies, productid_survivalkit, productid_builderkit, productid_deluxekit };
	private static string[] producturls = { productid_facebook_wordsgalaxies, productid_facebook_survivalkit, productid_facebook_builderkit, productid_facebook_deluxekit};


	/* you can mess with these values */
	public Vector2 CanvasSize;
	public float ChallengeDisplayTime = 5.0f;


	private static MonetizationManager instance;
	private static float timeSinceAdLastShow = 0;

	void Awake() 
	{
		// Each scene may carry its own copy; only the first survives, and later copies destroy
		// their whole GameObject before registering any handlers.
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		instance = this;
		// Handlers are attached before Initialise so that events raised from initialisation reach
		// them.
		Unibiller.onBillerReady += onUniBillInitialised;
		Unibiller.onTransactionsRestored += onTransactionsRestored;
		Unibiller.onPurchaseComplete += onUniBillPurchaseComplete;
		Unibiller.onPurchaseCancelled += onUniBillPurchaseCancelled;
		Unibiller.onPurchaseFailed += onUniBillPurchaseFailed;
		Unibiller.onPurchaseRefunded += onUniBillPurchaseRefunded;
		Unibiller.Initialise();

		//top level manager always on
		enabled = false;
	}
	
	private static string convertUnibillToFacebook(string productid)
	{
		for(int i=0;i<productids.Length;i++)
		{
			if(productid== productids[i])
			{
				return "http://"+producturls[i];
			}
		}
		return null;
		
	}
	
	private static string convertFacebookToUnibill(string productid)
	{
		for(int i=0;i<producturls.Length;i++)
		{
			if(productid== producturls[i])
			{
				return productids[i];
			}
		}
		return null;
	}
	

	public static void purchase(string product)
	{
		Unibiller.initiatePurchase(product);
	}

	/// <summary>
	/// Succeeds only when the parsed JSON has status "completed", an amount of at least 0.9 and
	/// currency "USD". For example, 0.99 USD completed returns true, while 0.5 USD returns false. A
	/// failed check or one of the three caught exceptions yields false and an empty paymentID.
	/// </summary>
	private static bool DeserializePaymentResponse(string text, out string paymentID) 
	{
		try {
			Dictionary<string, object> dict = Json.Deserialize (text) as Dictionary<string,object>;

			paymentID = Convert.ToString(dict ["payment_id"]);
			double amount = Convert.ToDouble(dict ["amount"]);
			string currency = Convert.ToString(dict ["currency"]);
			string status = Convert.ToString(dict ["status"]);
			
			if (status == "completed" && amount >= 0.9 && currency=="USD") { 
				return true; 
			} 			
		} catch (InvalidCastException e) {
			Debug.Log("InvalidCastException");
			Debug.Log(e.Message);
			Debug.Log(e.StackTrace);
		} catch (KeyNotFoundException e){
			Debug.Log("KeyNotFoundException");
			Debug.Log(e.Message);
			Debug.Log(e.StackTrace);
		} catch (NullReferenceException e){
			Debug.Log("NullReferenceException");
			Debug.Log(e.Message);
			Debug.Log(e.StackTrace);
		}
		paymentID = string.Empty;
		return false;
	}

	void onUniBillInitialised(UnibillState result) 
	{
		Debug.Log("onBillerReady:" + result);
	}

	// Called when the user's past transactions have been restored
	void onTransactionsRestored(bool success)
	{
		Debug.Log("Transactions restored.");
		
		// If any of our managed items were already purchased, 
		// the game state should be updated to reflect this.
		foreach (var item in productids)
		{
			var purchasableItem = Unibiller.GetPurchasableItemById(item);
			if (Unibiller.GetPurchaseCount(purchasableItem) > 0)
			{
				// Update game state ...
				onUniBillPurchaseComplete(purchasableItem);
			}
		}
	}

	void onUniBillPurchaseCancelled(PurchasableItem item)
	{
		Debug.Log("Purchase cancelled: " + item.Id);
	}
	
	void onUniBillPurchaseComplete(PurchasableItem item)
	{
		Debug.Log("Purchase OK: " + item.Id);
		Debug.Log(string.Format("{0} has now been purchased {1} times.", item.name, Unibiller.GetPurchaseCount(item)));
	
		FullFillment(item.Id);
	}

	private static void FullFillment(string productid)
	{
		// The kits grant 3/10/1, 15/50/5 and 50/200/20 magnets, statics and spaceships, and all of
		// them turn on powerups. An id matching none of the branches grants nothing but still
		// saves and notifies.
		if(productid_survivalkit.Equals(productid))
		{
			StateManager.Instance.powerups=true;
			StateManager.Instance.AddMagnets(3);
			StateManager.Instance.AddStatics(10);
			StateManager.Instance.AddSpaceship(1);
			Debug.Log("Fulfillement productid_survivalkit");
		}
		else if(productid_builderkit.Equals(productid))
		{
			StateManager.Instance.powerups=true;
			StateManager.Instance.AddMagnets(15);
			StateManager.Instance.AddStatics(50);
			StateManager.Instance.AddSpaceship(5);
			Debug.Log("Fulfillement productid_builderkit");
		}
		else if(productid_deluxekit.Equals(productid))
		{
			StateManager.Instance.powerups=true;
			StateManager.Instance.AddMagnets(50);
			StateManager.Instance.AddStatics(200);
			StateManager.Instance.AddSpaceship(20);
			Debug.Log("Fulfillement productid_deluxekit");
		}
		else if(productid_wordsgalaxies.Equals(productid))
		{
			StateManager.Instance.wordsgalaxies=true;
			Debug.Log("Fulfillement word puzzles");
		}

		// The state is saved before BuyConfirmed is sent, so a receiver reading StateManager sees
		// the granted items.
		StateManager.Instance.saveState();
		GameObject manager = retrieveManager ();
		if (manager != null) 
		{
			manager.SendMessage ("BuyConfirmed");
			Debug.Log ("calling sendMessage: BuyConfirmed");
		} 
		else 
		{
			Debug.LogError("MonetizationManager: retrieve Manager returns null");
		}
	}
	
	void onUniBillPurchaseFailed(Unibill.PurchaseFailedEvent item)
	{
		Debug.Log("Purchase failed: " + item.PurchasedItem.Id);
	}
	
	void onUniBillPurchaseRefunded(PurchasableItem item)
	{
		Debug.Log("Purchase refunded: " + item.Id);
	}


	/// <summary>
	/// Every branch resolves to the same tagged object, so the result is the object tagged manager,
	/// or null when none exists.
	/// </summary>
	public static GameObject retrieveManager()
	{
		GameObject manager = GameObject.FindWithTag("manager");
		if (manager != null) {
			PuzzleManager puzzleManager = manager.GetComponent<PuzzleManager> ();
			
			if (puzzleManager != null) {
				manager = puzzleManager.gameObject;
			} else {
				PuzzleManagerStartScreen puzzleManagerStart = manager.GetComponent<PuzzleManagerStartScreen> ();
				if (puzzleManagerStart != null) {
					manager = puzzleManagerStart.gameObject;
				} else {
					PuzzleManagerLevelSelect puzzleManagerLevelSelect = manager.GetComponent<PuzzleManagerLevelSelect> ();
					if (puzzleManagerLevelSelect != null) {
						manager = puzzleManagerLevelSelect.gameObject;
					} else {
						PuzzleManagerSystem managerSystem = manager.GetComponent<PuzzleManagerSystem> ();
						if (managerSystem != null) {
							manager = managerSystem.gameObject;
						}
					}

				}
			}
		} 
		return manager;
	}


	public void SetFullscreenMode(bool on) 
	{
		// On uses the display's current resolution; off returns to a window sized from CanvasSize,
		// truncated to whole pixels.
		if (on)
			Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
		else
			Screen.SetResolution((int)CanvasSize.x, (int)CanvasSize.y, false);
	}

	public static bool showAd() 
	{ 
		if (StateManager.Instance.isDemo) 
		{ 
			if(StateManager.Instance.hasPurchasedSomething()) 
			{ 
				return false; 
			} 
			
			// The first call only starts the clock, so no ad can show until 480 seconds after it.
			// For example, if the first call comes at 100 s, an ad may show at 580 s or later if
			// one is ready, and the timer restarts from then.
			if(timeSinceAdLastShow == 0) 
			{ 
				timeSinceAdLastShow = Time.realtimeSinceStartup; 
			} 
			
			if(Time.realtimeSinceStartup - timeSinceAdLastShow >= 480f) 
			{ 
				if(Advertisement.isReady())
				{ 
					Advertisement.Show();
					timeSinceAdLastShow = Time.realtimeSinceStartup; 
					return true; 
				} 
				else
				{ 
					Debug.Log("Advertisement.isReady == false"); 
				} 
			} 
		} 
		return false; 
	}
}
