// Stand-in for the Prime31 vendor plug-ins (Amazon, Google Play and StoreKit billing,
// ChartBoost ads, Game Center): only the members the game calls. No store is reachable here,
// so every purchase request ends unpaid (the failure event); only a test's own call makes one
// succeed. Nothing answers with canned data.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	// ---- Amazon in-app purchasing ----

	public class AmazonIAPManager : MonoBehaviour
	{
		public static event Action purchaseFailedEvent;
		public static event Action<string> purchaseSuccessfulEvent;

		// Answers the pending purchase request as unpaid.
		private void Update()
		{
			if (AmazonIAP.pendingPurchase == null)
				return;
			AmazonIAP.pendingPurchase = null;
			if (purchaseFailedEvent != null)
				purchaseFailedEvent();
		}

		// Test only: the store reports the pending purchase as paid.
		public static void purchaseSuccessful(string sku)
		{
			AmazonIAP.pendingPurchase = null;
			if (purchaseSuccessfulEvent != null)
				purchaseSuccessfulEvent(sku);
		}
	}

	public class AmazonIAPEventListener : MonoBehaviour
	{
	}

	public static class AmazonIAP
	{
		public static string[] requestedSkus;
		internal static string pendingPurchase;

		// Kept only: nothing answers an item data request here.
		public static void initiateItemDataRequest(string[] skus)
		{
			requestedSkus = skus;
		}

		public static void initiatePurchaseRequest(string sku)
		{
			pendingPurchase = sku;
		}
	}

	// ---- Google Play in-app billing ----

	public class GoogleIABManager : MonoBehaviour
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> purchaseFailedEvent;
		public static event Action<string> purchaseSucceededEvent;

		internal static void BillingSupported()
		{
			if (billingSupportedEvent != null)
				billingSupportedEvent();
		}

		// Answers the pending purchase request as unpaid.
		private void Update()
		{
			if (GoogleIAB.pendingPurchase == null)
				return;
			string sku = GoogleIAB.pendingPurchase;
			GoogleIAB.pendingPurchase = null;
			if (purchaseFailedEvent != null)
				purchaseFailedEvent("purchase of " + sku + " failed: unpaid");
		}

		// Test only: the store reports the pending purchase as paid.
		public static void purchaseSucceeded(string productId)
		{
			GoogleIAB.pendingPurchase = null;
			if (purchaseSucceededEvent != null)
				purchaseSucceededEvent(productId);
		}
	}

	public static class GoogleIAB
	{
		public static List<string> consumed = new List<string>();
		internal static string pendingPurchase;

		// The plug-in answers through a manager object of its own; billing is supported here.
		public static void init(string publicKey)
		{
			new GameObject("GoogleIABManager").AddComponent<GoogleIABManager>();
			GoogleIABManager.BillingSupported();
		}

		public static void purchaseProduct(string sku)
		{
			pendingPurchase = sku;
		}

		public static void consumeProduct(string sku)
		{
			consumed.Add(sku);
		}
	}

	// ---- StoreKit (App Store) ----

	public class StoreKitProduct
	{
		public string productIdentifier;
		public string price;
	}

	public class StoreKitManager : MonoBehaviour
	{
		public static event Action<List<StoreKitProduct>> productListReceivedEvent;
		public static event Action<string> purchaseFailedEvent;
		public static event Action<string> purchaseSuccessfulEvent;

		// Answers product requests with the known products among those asked for, and the
		// pending purchase as unpaid.
		private void Update()
		{
			string[][] requests = StoreKitBinding.pendingRequests.ToArray();
			StoreKitBinding.pendingRequests.Clear();
			foreach (string[] ids in requests)
			{
				List<StoreKitProduct> found = new List<StoreKitProduct>();
				foreach (StoreKitProduct product in StoreKitBinding.products)
				{
					if (ids != null && System.Array.IndexOf(ids, product.productIdentifier) >= 0)
						found.Add(product);
				}
				if (productListReceivedEvent != null)
					productListReceivedEvent(found);
			}
			string purchase = StoreKitBinding.pendingPurchase;
			if (purchase == null)
				return;
			StoreKitBinding.pendingPurchase = null;
			if (purchaseFailedEvent != null)
				purchaseFailedEvent("purchase of " + purchase + " failed: unpaid");
		}

		// Test only: the store reports the pending purchase as paid.
		public static void purchaseSuccessful(string productId)
		{
			StoreKitBinding.pendingPurchase = null;
			if (purchaseSuccessfulEvent != null)
				purchaseSuccessfulEvent(productId);
		}
	}

	public class StoreKitEventListener : MonoBehaviour
	{
	}

	public static class StoreKitBinding
	{
		// The products the stand-in store knows: none unless a test adds some.
		public static List<StoreKitProduct> products = new List<StoreKitProduct>();
		internal static List<string[]> pendingRequests = new List<string[]>();
		internal static string pendingPurchase;

		public static void requestProductData(string[] productIds)
		{
			pendingRequests.Add(productIds);
		}

		public static void purchaseProduct(string productId, int quantity)
		{
			pendingPurchase = productId;
		}
	}

	// ---- ChartBoost ads ----

	public class ChartBoostAndroidManager : MonoBehaviour
	{
		public static event Action didFailToLoadInterstitialEvent;
		public static event Action<string> didFinishInterstitialEvent;

		internal static void DidFailToLoadInterstitial()
		{
			if (didFailToLoadInterstitialEvent != null)
				didFailToLoadInterstitialEvent();
		}

		// Test only: an interstitial was shown and closed.
		public static void didFinishInterstitial(string location)
		{
			if (didFinishInterstitialEvent != null)
				didFinishInterstitialEvent(location);
		}
	}

	public class ChartBoostAndroidEventListener : MonoBehaviour
	{
	}

	public static class ChartBoostAndroid
	{
		public static string appId, appSignature;
		public static int interstitialRequests;

		public static void init(string appId, string appSignature)
		{
			ChartBoostAndroid.appId = appId;
			ChartBoostAndroid.appSignature = appSignature;
		}

		// No ad can load here.
		public static void showInterstitial(string location)
		{
			interstitialRequests++;
			ChartBoostAndroidManager.DidFailToLoadInterstitial();
		}
	}

	public class ChartBoostManager : MonoBehaviour
	{
	}

	public class ChartBoostEventListener : MonoBehaviour
	{
	}

	// ---- Game Center ----

	public enum GameCenterLeaderboardTimeScope
	{
		Today,
		Week,
		AllTime
	}

	public class GameCenterScore
	{
		public string leaderboardId;
		public long value;
	}

	public class GameCenterManager : MonoBehaviour
	{
		public static event Action playerAuthenticated;
		public static event Action<string> playerFailedToAuthenticate;
		public static event Action<List<GameCenterScore>> scoresLoaded;
		public static event Action<string> reportAchievementFinished;
		public static event Action<string> reportAchievementFailed;

		// Answers the requests queued before this Update began; those queued while answering
		// wait for the next frame.
		private void Update()
		{
			GameCenterBinding.Request[] requests = GameCenterBinding.pending.ToArray();
			GameCenterBinding.pending.Clear();
			foreach (GameCenterBinding.Request request in requests)
			{
				if (request.kind == GameCenterBinding.Kind.Authenticate)
				{
					GameCenterBinding.authenticated = GameCenterBinding.playerSignedIn;
					if (GameCenterBinding.authenticated)
					{
						if (playerAuthenticated != null)
							playerAuthenticated();
					}
					else if (playerFailedToAuthenticate != null)
					{
						playerFailedToAuthenticate("no player signed in");
					}
				}
				else if (request.kind == GameCenterBinding.Kind.Achievement)
				{
					if (GameCenterBinding.authenticated)
					{
						if (reportAchievementFinished != null)
							reportAchievementFinished(request.id);
					}
					else if (reportAchievementFailed != null)
					{
						reportAchievementFailed("achievement " + request.id + " not reported: player not authenticated");
					}
				}
				else if (scoresLoaded != null)
				{
					scoresLoaded(GameCenterBinding.ScoresOf(request.id));
				}
			}
		}
	}

	public class GameCenterEventListener : MonoBehaviour
	{
	}

	public static class GameCenterBinding
	{
		internal enum Kind
		{
			Authenticate,
			Achievement,
			Score
		}

		internal class Request
		{
			public Kind kind;
			public string id;
		}

		// Set by the host or a test: whether a player is signed in on this machine.
		public static bool playerSignedIn;
		internal static bool authenticated;
		internal static List<Request> pending = new List<Request>();
		private static Dictionary<string, List<GameCenterScore>> scores = new Dictionary<string, List<GameCenterScore>>();

		public static void authenticateLocalPlayer()
		{
			Queue(Kind.Authenticate, null);
		}

		public static bool isPlayerAuthenticated()
		{
			return authenticated;
		}

		public static void reportAchievement(string id, float percent)
		{
			Queue(Kind.Achievement, id);
		}

		public static void showAchievements()
		{
			UnityEngine.Debug.Log("Game Center: achievements");
		}

		public static void reportScore(long score, string leaderboardId)
		{
			List<GameCenterScore> board;
			if (!scores.TryGetValue(leaderboardId ?? "", out board))
			{
				board = new List<GameCenterScore>();
				scores[leaderboardId ?? ""] = board;
			}
			GameCenterScore entry = new GameCenterScore();
			entry.leaderboardId = leaderboardId;
			entry.value = score;
			board.Add(entry);
			Queue(Kind.Score, leaderboardId);
		}

		public static void showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope scope, string leaderboardId)
		{
			UnityEngine.Debug.Log("Game Center: leaderboard " + leaderboardId + " (" + scope + ")");
		}

		internal static List<GameCenterScore> ScoresOf(string leaderboardId)
		{
			List<GameCenterScore> board;
			if (scores.TryGetValue(leaderboardId ?? "", out board))
				return new List<GameCenterScore>(board);
			return new List<GameCenterScore>();
		}

		private static void Queue(Kind kind, string id)
		{
			Request request = new Request();
			request.kind = kind;
			request.id = id;
			pending.Add(request);
		}
	}
}
