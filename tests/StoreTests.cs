// Gold packs, ads, analytics, more games and Game Center, each from the program's start.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Prime31;
using UnityEngine;
using Xunit;

public class StoreTests
{
	/// <summary>
	/// Reset puts the market back to Google Play and the platform back to Android, so both are
	/// overridden after it and before StartScene, which reads them as they stand.
	/// </summary>
	static DM_Main Run(int market, RuntimePlatform platform = RuntimePlatform.Android)
	{
		Harness.Reset();
		DM_VersionInfo.marketTarget = market;
		Application.platform = platform;
		return Harness.StartScene();
	}

	static int Cash { get { return DM_GameProgress.getgameProgess().metaProgress.cash; } }
	/// <summary>
	/// Builds a new FileManager and reads slot 0 back, so this shows what was written to the save
	/// folder rather than what is held in memory.
	/// </summary>
	static int Saved { get { return new FileManager(null, new DM_GameProgressFactory(), 1, "Game").GetGameProgress(0).metaProgress.cash; } }
	/// <summary>
	/// Wraps any delegate as a Callback, so a test can count how often a store or service calls
	/// back.
	/// </summary>
	static Callback Count(Action a) { return new Callback(new CompilerGenerated.VoidCallable(a), null, null); }

	// The box on top says the text of that id.
	static void Box(int id)
	{
		// Fails unless a question box is on top; closing it with false uncovers the screen beneath
		// for the next check.
		QuestionBoxScreen box = Assert.IsType<QuestionBoxScreen>(Harness.Top());
		Assert.Equal(TextFactory.getinstance().GetText(id), box.message.text);
		box.Close(false);
	}

	[Fact]
	public void GoldPackOnGooglePlayIsCreditedSavedAndShownOrFails()
	{
		Run(DM_VersionInfo.MARKET_GOOGLE_PLAY);
		int cash = Cash;
		IPremiumAPIController store = ExternalAPIManager.getpremiumAPI();
		// Nothing answers this request, so one frame later it counts as failed and the cash stays
		// unchanged.
		store.ShowItem(MetaExternalItemEnum.META_GOLD3);
		Player.Frame();
		Box(DM_TextFactory.ID_INAPP_FAILED);
		Assert.Equal(cash, Cash);

		// Cleared so that the later check sees only this purchase being consumed.
		GoogleIAB.consumed.Clear();
		store.ShowItem(MetaExternalItemEnum.META_GOLD3);
		// Stands in for the store's answer; after one frame the pack's 22500 is added, the product
		// is consumed once, the in-game label shows the new total and the file holds it.
		GoogleIABManager.purchaseSucceeded("gold3");
		Player.Frame();
		Assert.Equal(cash + 22500, Cash);
		Assert.Equal(new[] { "gold3" }, GoogleIAB.consumed);
		Assert.Equal((cash + 22500).ToString(), DM_Game.instance.ingame.cash.text);
		Box(DM_TextFactory.ID_INAPP_SUCCESS);
		Assert.Equal(cash + 22500, Saved);
	}

	[Fact]
	public void GoldPacksOnAmazonTheEditorAndStoreKit()
	{
		// Amazon: a second request while one is pending is ignored.
		Run(DM_VersionInfo.MARKET_AMAZON);
		IPremiumAPIController store = ExternalAPIManager.getpremiumAPI();
		// GOLD5 is asked for while GOLD1 is still pending, so only GOLD1's 4000 is credited; the
		// totals are absolute because each Run starts a new save folder.
		store.ShowItem(MetaExternalItemEnum.META_GOLD1);
		store.ShowItem(MetaExternalItemEnum.META_GOLD5);
		AmazonIAPManager.purchaseSuccessful("gold1");
		Assert.Equal(4000, Cash);
		Box(DM_TextFactory.ID_INAPP_SUCCESS);
		// Left unanswered, this request fails after one frame, and the file still holds only the
		// 4000 credited earlier.
		store.ShowItem(MetaExternalItemEnum.META_GOLD2);
		Player.Frame();
		Box(DM_TextFactory.ID_INAPP_FAILED);
		Assert.Equal(4000, Saved);

		// The editor's store pays at once; one made to fail fails.
		DM_Main main = Run(DM_VersionInfo.MARKET_GOOGLE_PLAY, RuntimePlatform.WindowsEditor);
		// On WindowsEditor the game's store credits within the call itself, with no frame and no
		// store answer.
		ExternalAPIManager.getpremiumAPI().ShowItem(MetaExternalItemEnum.META_GOLD3);
		Assert.Equal(22500, Cash);
		Box(DM_TextFactory.ID_INAPP_SUCCESS);
		// Built directly rather than taken from the game; its error callback is the game's
		// FailTransaction, which shows the failure box.
		Prime31StoreDEBUG failing = new Prime31StoreDEBUG(false);
		failing.setonPurchaseCallbackError(Count(main.FailTransaction));
		failing.ShowItem(MetaExternalItemEnum.META_GOLD5);
		Box(DM_TextFactory.ID_INAPP_FAILED);
		Assert.Equal(22500, Saved);

		// StoreKit: unpaid after a frame, paid when the store says so.
		int paid = 0, failed = 0;
		// Built apart from the game, so only the two counters see its results.
		Prime31StoreKit kit = new Prime31StoreKit();
		kit.setonPurchaseCallback(Count(() => paid++));
		kit.setonPurchaseCallbackError(Count(() => failed++));
		kit.Connect(null, null, null);
		kit.ShowItem(MetaExternalItemEnum.META_GOLD2);
		Player.Frame();
		// GOLD2 gets no answer and fails after a frame; GOLD4's success is reported inside
		// purchaseSuccessful, with no frame needed.
		Assert.Equal((0, 1), (paid, failed));
		kit.ShowItem(MetaExternalItemEnum.META_GOLD4);
		StoreKitManager.purchaseSuccessful("gold4");
		Assert.Equal((1, 1), (paid, failed));
		Assert.True(kit.IsLastItemPurchased(MetaExternalItemEnum.META_GOLD4));
	}

	[Fact]
	public void StoreKitConnectAsksForTheFiveGoldProducts()
	{
		Harness.Reset();
		// Three products are offered; only the gold ids are kept, so two prices come back in
		// order, the second one being gold5's.
		StoreKitBinding.products.Clear();
		foreach (string id in new[] { "gold1", "gold5", "other" })
			StoreKitBinding.products.Add(new StoreKitProduct { productIdentifier = id, price = id + "$" });
		int connected = 0;
		Prime31StoreKit kit = new Prime31StoreKit();
		kit.Connect(null, Count(() => connected++), null);
		Player.Frame();
		// Cleared so that no later test sees these products.
		StoreKitBinding.products.Clear();
		Assert.Equal(1, connected);
		// The price list is private and is read by reflection.
		var prices = (UnityScript.Lang.Array)typeof(Prime31StoreKit).GetField("_priceArray", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(kit);
		Assert.Equal(2, prices.length);
		Assert.Equal("gold5$", prices[1]);
	}

	[Fact]
	public void InterstitialsFollowTheMarketAndTheChosenNetwork()
	{
		Run(DM_VersionInfo.MARKET_AMAZON);
		int cb = ChartBoostAndroid.interstitialRequests, hz = HeyzapLib.interstitialsShown;
		// On the Amazon market the interstitial goes to ChartBoost and Heyzap is not asked.
		DM_Main.ShowInterstitial();
		Assert.Equal((cb + 1, hz), (ChartBoostAndroid.interstitialRequests, HeyzapLib.interstitialsShown));
		int failed = 0;
		// Each direct request reports a failure through the callback given.
		DM_Main.chartBoostControllerAndroid.Showinterstitial(Count(() => failed++), null);
		DM_Main.chartBoostControllerAndroid.Showinterstitial(Count(() => failed++), null);
		Assert.Equal(2, failed);

		Run(DM_VersionInfo.MARKET_GOOGLE_PLAY);
		RenroLixNetworkSelect net = DM_Main.diffAdsNetwork;
		string shown = "";
		// Each result is ChartBoost's count then Heyzap's; with ALL the choice goes ChartBoost,
		// Heyzap, ChartBoost, while a named network always gets the ad.
		foreach (int n in new[] { RenroLixNetworkSelect.ALL, RenroLixNetworkSelect.ALL, RenroLixNetworkSelect.ALL, RenroLixNetworkSelect.CHARTBOOST, RenroLixNetworkSelect.HEYZAP })
		{
			net.adNetwork = n;
			cb = ChartBoostAndroid.interstitialRequests;
			hz = HeyzapLib.interstitialsShown;
			DM_Main.ShowInterstitial();
			shown += (ChartBoostAndroid.interstitialRequests - cb) + "" + (HeyzapLib.interstitialsShown - hz) + " ";
		}
		Assert.Equal("10 01 10 10 01 ", shown);
	}

	// Answers one request through a loopback proxy with the body given; returns the request line.
	static string Choose(string body, bool closed, out int network)
	{
		// The default proxy is shared by the whole process and is put back in finally.
		IWebProxy old = HttpClient.DefaultProxy;
		// Port 0 lets the system pick a free port, which is then read back.
		TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
		proxy.Start();
		int port = ((IPEndPoint)proxy.LocalEndpoint).Port;
		// With the listener stopped, the request cannot connect, so the game meets a network
		// error; the server thread is never started.
		if (closed)
			proxy.Stop();
		string request = null;
		// A thread of its own: the pool's few threads are the requests'.
		// Requests of earlier games still on their way get the same answer.
		Thread served = new Thread(() =>
		{
			try
			{
				while (request == null)
					using (TcpClient c = proxy.AcceptTcpClient())
					{
						c.ReceiveTimeout = 5000;
						NetworkStream s = c.GetStream();
						string head = "";
						byte[] b = new byte[4096];
						// Reads until the blank line ending the headers or until the stream ends;
						// n starts at 1 only so the first read happens.
						for (int n = 1; n > 0 && !head.Contains("\r\n\r\n"); head += Encoding.ASCII.GetString(b, 0, n))
							n = s.Read(b, 0, b.Length);
						// Only the request carrying d=dev ends the loop; the request line is the
						// text before the first carriage return.
						if (head.Contains("d=dev "))
							request = head.Split('\r')[0];
						// The body is ASCII, so its character count equals its byte count in
						// Content-Length.
						byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
						s.Write(reply, 0, reply.Length);
					}
			}
			catch (Exception) { }
		});
		// A background thread does not keep the test process alive if it is still waiting.
		served.IsBackground = true;
		if (!closed)
			served.Start();
		try
		{
			// Set before the selector is built, so its request goes to the loopback server.
			HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
			Harness.Reset();
			RenroLixNetworkSelect net = new RenroLixNetworkSelect("googleplay", "pkg", "dev");
			var behaviour = (RenroLixNetworkSelectBehavior)typeof(RenroLixNetworkSelect).GetField("_selectBehavior", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(net);
			var watch = System.Diagnostics.Stopwatch.StartNew();
			// Polls for up to 10 seconds, running a frame every 5 ms so the load can finish.
			while (!behaviour.hasLoaded && watch.ElapsedMilliseconds < 10000)
			{
				Thread.Sleep(5);
				Player.Frame();
			}
			Assert.True(behaviour.hasLoaded);
			network = net.adNetwork;
			return request;
		}
		finally
		{
			HttpClient.DefaultProxy = old;
			proxy.Stop();
		}
	}

	[Fact]
	public void AdNetworkIsTheServersChoiceOrAllOnANetworkError()
	{
		int network;
		string request = Choose("chartboost", false, out network);
		Assert.Equal(RenroLixNetworkSelect.CHARTBOOST, network);
		// Through a proxy the request line carries the whole address, with c=googleplay first and
		// d=dev last.
		Assert.StartsWith("GET http://gamedata.adnetwork.example/api/network?c=googleplay&", request);
		Assert.EndsWith("&d=dev HTTP/1.1", request);
		Choose("", true, out network);
		Assert.Equal(RenroLixNetworkSelect.ALL, network);
	}

	[Fact]
	public void AnalyticsSessionPerMarketRecordsPlaysAndEnds()
	{
		Run(DM_VersionInfo.MARKET_AMAZON);
		// Each market starts its session with its own key.
		Assert.Equal("AMAZON_FLURRY_API_KEY", FlurryAndroid.sessionApiKey);
		DM_Main main = Run(DM_VersionInfo.MARKET_GOOGLE_PLAY);
		Assert.Equal("FLURRY_API_KEY", FlurryAndroid.sessionApiKey);
		Assert.True(FlurryAndroid.sessionActive);
		Assert.Contains("Num Sessions", FlurryAndroid.events);
		Assert.Contains("Num Plays", FlurryAndroid.events);
		DM_Main.Record("x");
		// Record appends its event at the end of the list.
		Assert.Equal("x", FlurryAndroid.events[FlurryAndroid.events.Count - 1]);
		DM_Main.OnEndFlurrySession();
		Assert.False(FlurryAndroid.sessionActive);
	}

	[Fact]
	public void MoreGamesGoThroughTheMarketsPlugin()
	{
		Run(DM_VersionInfo.MARKET_GOOGLE_PLAY);
		int shown = DGPlugin.moreGamesShown;
		DM_Main.ShowMoreGames();
		Assert.Equal(shown + 1, DGPlugin.moreGamesShown);
		DGPlugin before = DM_Main.dgPlugin;
		Run(DM_VersionInfo.MARKET_AMAZON);
		// Changing the market loads a new plugin; market 3 is neither store, so the last one is
		// kept.
		Assert.NotSame(before, DM_Main.dgPlugin);
		before = DM_Main.dgPlugin;
		// Neither store: no plugin is loaded, the last game's stays.
		Run(3);
		Assert.Same(before, DM_Main.dgPlugin);
	}

	[Fact]
	public void GameCenterLogsInAsksAgainOnceAndReportsInTurn()
	{
		Harness.Reset();
		GameCenterBinding.playerSignedIn = false;
		int ok = 0, err = 0, scores = 0;
		Prime31GameCenterAPI gc = new Prime31GameCenterAPI();
		gc.Connect(null, Count(() => ok++), Count(() => err++));
		Player.Run(3);
		// Failed, asked once more (failed again, quietly), then stopped asking.
		Assert.Equal((0, 1), (ok, err));
		// Splitting on the word gives one piece more than the number of times it was logged.
		Assert.Equal(2, Harness.log.ToString().Split("ERREUR").Length - 1);
		Assert.False(gc.getconnected());
		// Once the player is signed in, a new Connect succeeds within one frame.
		GameCenterBinding.playerSignedIn = true;
		gc.Connect(null, Count(() => ok++), Count(() => err++));
		Player.Frame();
		Assert.Equal((1, 1), (ok, err));
		Assert.True(gc.getconnected());

		string reported = "";
		GameCenterManager.reportAchievementFinished += id => reported += id;
		// Two achievements are reported one per frame, in the order given.
		gc.bestowAchievement(new MetaExternalAchievement("a"));
		gc.bestowAchievement(new MetaExternalAchievement("b"));
		Player.Frame();
		Assert.Equal("a", reported);
		Player.Frame();
		Assert.Equal("ab", reported);

		gc.onScoreReceived = Count(() => scores++);
		// The score callback fires one frame after SendScore.
		gc.SendScore(10, null, new MetaExternalScoreboard("board"));
		Player.Frame();
		Assert.Equal(1, scores);
	}
}
