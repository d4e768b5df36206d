/*
 * Boots the game and connects it to store, ad and analytics services. CreateManagers builds a
 * DM_Game, the screen, physics and file managers, one manager per game system, and a meta game
 * sized to the screen. Init then sets up levels and dialogs, selects save slot 0 and shows the
 * title through AfterIntro. After that it sets up purchases, ads and session logging according to
 * DM_VersionInfo.marketTarget. LaunchGame loads a level directly when the game is idle; otherwise
 * it has DM_Game destroy the current level and call LaunchGame again. Static helpers open message
 * boxes, show interstitials, log events and route the back key to whichever screen should handle
 * it.
 */
#pragma warning disable 109, 114, 219, 162
[global::System.Serializable]
public class DM_Main : global::MainGame
{
	
	/// <summary>
	/// Set by the constructor and returned by getinstance.
	/// </summary>
	[global::System.NonSerialized]
	private static global::DM_Main _instance;
	
	/// <summary>
	/// Screen container, added as a child in the constructor. The game is later inserted at index
	/// 0, ahead of it in the child list.
	/// </summary>
	private global::MovieClip _screens;
	
	private global::Prime31GameCenterAPI _gameCenterApi;
	
	[global::System.NonSerialized]
	public static global::Prime31ChartBoostAndroid chartBoostControllerAndroid;
	
	[global::System.NonSerialized]
	public static global::Prime31ChartBoostIos chartBoostControllerIos;
	
	/// <summary>
	/// Created in Init only for the Amazon and Google Play targets. On Google Play,
	/// ShowInterstitial reads its network choice and updates lastNetworkShown.
	/// </summary>
	[global::System.NonSerialized]
	public static global::RenroLixNetworkSelect diffAdsNetwork;
	
	[global::System.NonSerialized]
	public static global::UnityEngine.GameObject dgPluginObj;
	
	/// <summary>
	/// Set only when Init finds a plugin prefab for the market target; ShowMoreGames depends on it.
	/// </summary>
	[global::System.NonSerialized]
	public static global::DGPlugin dgPlugin;
	
	public DM_Main() : base()
	{
		this._screens = new global::MovieClip();
		global::DM_Main._instance = this;
		this.addChild(this._screens);
	}
	
	
	protected override void  CreateManagers()
	{
		// The game is created first because the screen manager, the physics manager and every game
		// manager take it in their constructors.
		this._game = new global::DM_Game(this);
		global::TextFactory.CreateInstance(new global::DM_TextFactory());
		this._animMgr = new global::AnimationManager(new global::DM_AnimationFactory());
		this._jukeBox = new global::Jukebox(new global::DM_SfxFactory());
		this._screenMgr = new global::ScreenManager(this, this._screens, new global::DM_ScreenFactory(), this._game);
		this._physicMgr = new global::PhysicManager(this._game, new global::PhysicFactory());
		// The result is not stored; later code reaches the file manager through
		// FileManager.getinstance().
		new global::FileManager(this, new global::DM_GameProgressFactory(), 1, "Game");
		this._gameManagers = new global::GameManagers(new global::DM_AmmoManager(this._game, new global::DM_AmmoFactory()), new global::DM_BehaviorManager(this._game, new global::DM_BehaviorFactory()), new global::DM_GameEffectManager(this._game, new global::DM_GameEffectFactory()), new global::DM_EnemyManager(this._game, new global::DM_EnemyFactory()), new global::LevelEventManager(this._game, new global::DM_LevelEventFactory()), new global::DM_HeroManager(this._game, new global::DM_HeroFactory()), new global::DM_ItemManager(this._game, new global::DM_ItemFactory()), new global::DM_MetaManager(this._game, new global::DM_MetaFactory()), new global::SpeedManager(), new global::SK_WeaponManager(this._game, new global::SK_WeaponFactory()), new global::TeamFactory());
		// The meta game size is the 1024 by 768 base plus twice the right and bottom offsets.
		// Example: offsets of 64 and 32 give 1152 by 832.
		int width = 1024 + global::ResolutionManager.GetXOffsetRight() * 2;
		int height = 768 + global::ResolutionManager.GetYOffsetDown() * 2;
		global::UnityEngine.Debug.Log(width + "/" + height);
		this._metaGame = global::MetaManager.getinstance().CreateMetaGame(width, height);
		this._metaGame.debug = false;
		// The managers are attached before the game's Init receives this meta game.
		this._metaGame.gameManagers = this._gameManagers;
		this._game.Init(this._metaGame);
		this.addChildAt(this._game, 0);
		global::DM_Debug.Init(this._game);
		this._game.camera.SetEase(0.05f, 0.05f, 0.085f);
	}
	
	
	public override void  Init()
	{
		// Levels, dialogs and save slot 0 are ready before AfterIntro launches the level screen.
		// Store and ad services are set up only after that.
		base.Init();
		global::AllMetaLevels.Init(this._game);
		global::MetaDialogEnum.Init();
		global::FileManager.getinstance().SelectGameProgress(global::FileManager.getinstance().GetGameProgress(0));
		this.AfterIntro();
		string deviceId = "devidID";
		global::IPremiumAPIController premiumApi = null;
		global::UnityEngine.GameObject go = null;
		// Each store branch installs its purchase API and registers the failure and success
		// callbacks before Connect. It then starts a ChartBoost controller, a Flurry session and
		// the network selector, and loads its own plugin prefab. Other targets only start a Flurry
		// session.
		if (global::DM_VersionInfo.marketTarget == global::DM_VersionInfo.MARKET_AMAZON)
		{
			premiumApi = new global::Prime31AmazonIAP();
			global::ExternalAPIManager.SetPremiumAPI(premiumApi);
			(premiumApi as global::Prime31AmazonIAP).setonPurchaseCallbackError(new global::Callback(new global::CompilerGenerated.VoidCallable(this.FailTransaction), this, null));
			(premiumApi as global::Prime31AmazonIAP).setonPurchaseCallback(new global::Callback(new global::CompilerGenerated.VoidCallable(this.onItemPurchasedSuccess), this, null));
			premiumApi.Connect(this, null, null);
			global::DM_Main.chartBoostControllerAndroid = new global::Prime31ChartBoostAndroid("AMAZON_CHARTBOOST_APP_ID", "AMAZON_CHARTBOOST_APP_SIGNATURE");
			global::FlurryAndroid.onStartSession("AMAZON_FLURRY_API_KEY", false, false);
			global::DM_Main.diffAdsNetwork = new global::RenroLixNetworkSelect("amazon", "com.evretor.deliveryman", deviceId);
			go = global::UnityEngine.Resources.Load("DGPluginAmazon") as global::UnityEngine.GameObject;
		}
		else if (global::DM_VersionInfo.marketTarget == global::DM_VersionInfo.MARKET_GOOGLE_PLAY)
		{
			premiumApi = new global::Prime31GooglePlayInApp("GOOGLE_PLAY_PUBLIC_KEY");
			global::ExternalAPIManager.SetPremiumAPI(premiumApi);
			(premiumApi as global::Prime31GooglePlayInApp).setonPurchaseCallbackError(new global::Callback(new global::CompilerGenerated.VoidCallable(this.FailTransaction), this, null));
			(premiumApi as global::Prime31GooglePlayInApp).setonPurchaseCallback(new global::Callback(new global::CompilerGenerated.VoidCallable(this.onItemPurchasedSuccess), this, null));
			premiumApi.Connect(this, null, null);
			global::DM_Main.chartBoostControllerAndroid = new global::Prime31ChartBoostAndroid("GOOGLE_PLAY_CHARTBOOST_APP_ID", "GOOGLE_PLAY_CHARTBOOST_APP_SIGNATURE");
			global::FlurryAndroid.onStartSession("FLURRY_API_KEY", false, false);
			global::DM_Main.diffAdsNetwork = new global::RenroLixNetworkSelect("googleplay", "com.evretor.deliveryman", deviceId);
			go = global::UnityEngine.Resources.Load("DGPlugin") as global::UnityEngine.GameObject;
		}
		else
		{
			global::FlurryAndroid.onStartSession("FLURRY_API_KEY", false, false);
		}
		// Heyzap is loaded and enabled only outside the Windows and macOS editors.
		if (global::UnityEngine.Application.platform != global::UnityEngine.RuntimePlatform.WindowsEditor && global::UnityEngine.Application.platform != global::UnityEngine.RuntimePlatform.OSXEditor)
		{
			global::HeyzapLib.load(false);
			global::HeyzapLib.enableAds();
		}
		// go stays null on targets other than the two stores, so no plugin is created there.
		// Unity's implicit bool test on the object treats null as false.
		if (go)
		{
			global::DM_Main.dgPluginObj = global::UnityEngine.Object.Instantiate(go) as global::UnityEngine.GameObject;
			global::DM_Main.dgPlugin = (global::DGPlugin)global::DM_Main.dgPluginObj.GetComponent(typeof(global::DGPlugin));
			// The handler is attached before LoadEntitlements, so the result reaches
			// OnLoadEntitlements.
			global::DM_Main.dgPlugin.OnEntitlementsLoaded += new global::DGPluginEntitlementEvent(this.OnLoadEntitlements);
			global::DM_Main.dgPlugin.LoadEntitlements();
		}
		// In either editor a debug store is set last, replacing any store API set by the branch
		// above, with the same two callbacks.
		if (global::UnityEngine.Application.platform == global::UnityEngine.RuntimePlatform.WindowsEditor || global::UnityEngine.Application.platform == global::UnityEngine.RuntimePlatform.OSXEditor)
		{
			global::Prime31StoreDEBUG premiumApiDEBUG = new global::Prime31StoreDEBUG();
			global::ExternalAPIManager.SetPremiumAPI(premiumApiDEBUG);
			premiumApiDEBUG.setonPurchaseCallbackError(new global::Callback(new global::CompilerGenerated.VoidCallable(this.FailTransaction), this, null));
			premiumApiDEBUG.setonPurchaseCallback(new global::Callback(new global::CompilerGenerated.VoidCallable(this.onItemPurchasedSuccess), this, null));
			premiumApiDEBUG.Connect(this, null, null);
		}
		global::DM_Main.Record("Num Sessions");
	}
	
	
	public override void  onConnect()
	{
	}
	
	
	public override void  onScoreReceived()
	{
	}
	
	
	public override void  FailTransaction()
	{
		// After telling the player the purchase failed, every screen is refreshed.
		global::DM_Main.ShowMsgBox(global::DM_TextFactory.ID_INAPP_FAILED);
		global::ScreenManager.getinstance().RefreshAll();
	}
	
	
	public override void  OnLoadEntitlements(string[] a)
	{
	}
	
	
	public static void ShowInterstitial()
	{
		// Amazon always uses ChartBoost. Targets other than the two stores show nothing.
		if (global::DM_VersionInfo.marketTarget == global::DM_VersionInfo.MARKET_AMAZON)
		{
			global::DM_Main.chartBoostControllerAndroid.Showinterstitial(null, null);
		}
		else if (global::DM_VersionInfo.marketTarget == global::DM_VersionInfo.MARKET_GOOGLE_PLAY)
		{
			int adNetwork = global::DM_Main.diffAdsNetwork.adNetwork;
			// With ALL, the networks alternate by lastNetworkShown: after HEYZAP the next call
			// shows ChartBoost, and after any other value it shows Heyzap. Example: three calls
			// starting from HEYZAP show ChartBoost, Heyzap, ChartBoost.
			if (adNetwork == global::RenroLixNetworkSelect.ALL)
			{
				if (global::DM_Main.diffAdsNetwork.lastNetworkShown == global::RenroLixNetworkSelect.HEYZAP)
				{
					global::DM_Main.diffAdsNetwork.lastNetworkShown = global::RenroLixNetworkSelect.CHARTBOOST;
					global::DM_Main.chartBoostControllerAndroid.Showinterstitial(null, null);
				}
				else
				{
					global::DM_Main.diffAdsNetwork.lastNetworkShown = global::RenroLixNetworkSelect.HEYZAP;
					global::HeyzapLib.showInterstitialAd();
				}
			}
			else if (adNetwork == global::RenroLixNetworkSelect.CHARTBOOST)
			{
				global::DM_Main.chartBoostControllerAndroid.Showinterstitial(null, null);
			}
			else if (adNetwork == global::RenroLixNetworkSelect.HEYZAP)
			{
				global::HeyzapLib.showInterstitialAd();
			}
		}
	}
	
	
	public static void ShowMoreGames()
	{
		// dgPlugin exists only after Init has loaded a plugin prefab for the Amazon or Google Play
		// target.
		global::DM_Main.dgPlugin.ShowMoreGames();
	}
	
	
	public static void OnEndFlurrySession()
	{
		global::FlurryAndroid.onEndSession();
	}
	
	
	public static void Record(string record)
	{
		// Logs a named event to the Flurry session started in Init; Init and DM_Game.LevelLoaded
		// use it to count sessions and plays.
		global::FlurryAndroid.logEvent(record, false);
	}
	
	
	protected override void  onItemPurchasedSuccess()
	{
		// Each pack is tested on its own. Packs 1 to 5 add 4000, 10000, 22500, 40000 and 100000
		// cash. Example: if the last purchase is pack 3, cash rises by 22500.
		if (global::ExternalAPIManager.getpremiumAPI().IsLastItemPurchased(global::MetaExternalItemEnum.META_GOLD1))
		{
			global::DM_GameProgress.getgameProgess().metaProgress.cash = global::DM_GameProgress.getgameProgess().metaProgress.cash + 4000;
		}
		if (global::ExternalAPIManager.getpremiumAPI().IsLastItemPurchased(global::MetaExternalItemEnum.META_GOLD2))
		{
			global::DM_GameProgress.getgameProgess().metaProgress.cash = global::DM_GameProgress.getgameProgess().metaProgress.cash + 10000;
		}
		if (global::ExternalAPIManager.getpremiumAPI().IsLastItemPurchased(global::MetaExternalItemEnum.META_GOLD3))
		{
			global::DM_GameProgress.getgameProgess().metaProgress.cash = global::DM_GameProgress.getgameProgess().metaProgress.cash + 22500;
		}
		if (global::ExternalAPIManager.getpremiumAPI().IsLastItemPurchased(global::MetaExternalItemEnum.META_GOLD4))
		{
			global::DM_GameProgress.getgameProgess().metaProgress.cash = global::DM_GameProgress.getgameProgess().metaProgress.cash + 40000;
		}
		if (global::ExternalAPIManager.getpremiumAPI().IsLastItemPurchased(global::MetaExternalItemEnum.META_GOLD5))
		{
			global::DM_GameProgress.getgameProgess().metaProgress.cash = global::DM_GameProgress.getgameProgess().metaProgress.cash + 100000;
		}
		global::DM_Main.ShowMsgBox(global::DM_TextFactory.ID_INAPP_SUCCESS);
		// Saved to the external API straight after the cash change, then all screens are refreshed
		// to show the new balance.
		global::FileManager.getinstance().SaveToExternalAPI();
		global::ScreenManager.getinstance().RefreshAll();
	}
	
	
	public override void  AfterIntro()
	{
		global::UnityEngine.Debug.Log("AfterIntro Init");
		(this._game as global::DM_Game).CreateInGame();
		global::TitleScreen titleScreen = global::ScreenManager.getinstance().ShowScreen(global::DM_ScreenFactory.ID_TITLE_SCREEN, true, false) as global::TitleScreen;
		titleScreen.Idle();
		this.LaunchGame(global::AllMetaLevels.LevelScreen);
		global::UnityEngine.Debug.Log("AfterIntro End");
	}
	
	
	protected override void  afterSavedFiledRetreived()
	{
		base.afterSavedFiledRetreived();
		// Reselects slot 0 once saved files are retrieved, matching the selection made in Init.
		global::FileManager.getinstance().SelectGameProgress(global::FileManager.getinstance().GetGameProgress(0));
	}
	
	
	public override void  LaunchGame(global::MetaLevel metaLevel)
	{
		// Idle game: caches are cleared and the level loads with LevelLoaded as its callback,
		// passing levelEventId != 1 as createHero. Busy game: DestroyAndCall stores a callback
		// that re-enters LaunchGame with the same level from DM_Game.Update, and that call takes
		// the idle path.
		if (!this._game.isInit)
		{
			this.ClearAllCaches();
			this._game.LoadLevel(metaLevel, new global::Callback(new global::CompilerGenerated.BoolCallable(this.LevelLoaded), this, new global::UnityScript.Lang.Array(new bool[]{metaLevel.levelEventId != 1})), null);
		}
		else
		{
			(this._game as global::DM_Game).DestroyAndCall(new global::Callback(new global::CompilerGenerated.MetaLevelCallable(this.LaunchGame), this, new global::UnityScript.Lang.Array(new global::MetaLevel[]{metaLevel})));
		}
	}
	
	
	public override void  LevelLoaded(bool createHero)
	{
		// The hero is built from the saved hero at 0,0 and added as the player. When createHero is
		// false, for a level whose levelEventId is 1, the hero is still added but its animation is
		// hidden.
		global::MetaMKActor metaHero = (this._game.heroManager as global::DM_HeroManager).CreateMetaHero(global::DM_GameProgress.getgameProgess().metaProgress.metaHero, 0, 0);
		global::Actor hero = this._game.AddPlayerFromMeta(metaHero, true);
		// The game is re-inserted at index 0 in the child list.
		this.addChildAt(this._game, 0);
		if (!createHero)
		{
			hero.animationContainer.visible = false;
		}
	}
	
	
	public static void ShowMsgBox(int msgId)
	{
		// The short forms default to no callbacks, size 24 and TYPE_AUTO.
		global::DM_Main.ShowMsgBox(msgId, null, null, 24, global::QuestionBoxScreen.TYPE_AUTO);
	}
	
	
	public static void ShowMsgBox(int msgId, global::Callback yesCallback)
	{
		global::DM_Main.ShowMsgBox(msgId, yesCallback, null, 24, global::QuestionBoxScreen.TYPE_AUTO);
	}
	
	
	public static void ShowMsgBox(int msgId, global::Callback yesCallback, global::Callback noCallback, int size, int typeMsg)
	{
		// Opened with the two flags false and true, unlike ShowMsgBoxFromString, which uses the
		// one-argument ShowScreen.
		global::QuestionBoxScreen popup = global::ScreenManager.getinstance().ShowScreen(global::DM_ScreenFactory.ID_MSGBOX_SCREEN, false, true) as global::QuestionBoxScreen;
		popup.InitMsgBox(msgId, yesCallback, noCallback, size, typeMsg);
	}
	
	
	public static void ShowMsgBoxFromString(string msgText, global::Callback yesCallback, global::Callback noCallback)
	{
		global::QuestionBoxScreen popup = global::ScreenManager.getinstance().ShowScreen(global::DM_ScreenFactory.ID_MSGBOX_SCREEN) as global::QuestionBoxScreen;
		popup.InitMsgBoxWithString(msgText, yesCallback, noCallback);
	}
	
	
	public static void PlayRollOverSound(global::FlashEvent e)
	{
	}
	
	
	public static void PlayOkSound(global::FlashEvent e)
	{
	}
	
	
	public static void PlayCancelSound(global::FlashEvent e)
	{
	}
	
	
	private void  handleUnload(global::UnityEngine.Event e)
	{
		// Tears down this object when the unload event arrives.
		this.Destroy();
	}
	
	
	public static global::DM_Main getinstance()
	{
		return global::DM_Main._instance;
	}
	
	
	public static void OnBackAndroid()
	{
		// Reached from DM_Game.Update when Escape is pressed. Each variable holds the first active
		// screen of its type.
		global::TitleScreen titleScene;
		titleScene = null;
		global::CreditScreen creditScene;
		creditScene = null;
		global::MissionScreen missionScene;
		missionScene = null;
		global::MenuTopScreen menuTopScreen;
		menuTopScreen = null;
		global::DialogScreen dialogScreen;
		dialogScreen = null;
		global::PauseScreen pauseScreen;
		pauseScreen = null;
		global::QuestionBoxScreen msgBoxScreen;
		msgBoxScreen = null;
		global::AbortPopScreen abortPopScreen;
		abortPopScreen = null;
		global::AchievementScreen achievementScreen;
		achievementScreen = null;
		global::MissionFailedScreen missionFailedScene;
		missionFailedScene = null;
		global::MissionCompletedScreen missionCompletedScene;
		missionCompletedScene = null;
		global::DeliveryPointScreen deliveryPointScreen;
		deliveryPointScreen = null;
		global::FlashScreen fs;
		// Scans every active screen in index order and keeps only the first match for each type.
		for (int i = 0; i < global::ScreenManager.getinstance().numActive; i++)
		{
			fs = global::ScreenManager.getinstance().activeFactoryObjects[i] as global::FlashScreen;
			if (titleScene == null)
			{
				titleScene = fs as global::TitleScreen;
			}
			if (creditScene == null)
			{
				creditScene = fs as global::CreditScreen;
			}
			if (missionScene == null)
			{
				missionScene = fs as global::MissionScreen;
			}
			if (menuTopScreen == null)
			{
				menuTopScreen = fs as global::MenuTopScreen;
			}
			if (dialogScreen == null)
			{
				dialogScreen = fs as global::DialogScreen;
			}
			if (msgBoxScreen == null)
			{
				msgBoxScreen = fs as global::QuestionBoxScreen;
			}
			if (abortPopScreen == null)
			{
				abortPopScreen = fs as global::AbortPopScreen;
			}
			if (achievementScreen == null)
			{
				achievementScreen = fs as global::AchievementScreen;
			}
			if (missionFailedScene == null)
			{
				missionFailedScene = fs as global::MissionFailedScreen;
			}
			if (missionCompletedScene == null)
			{
				missionCompletedScene = fs as global::MissionCompletedScreen;
			}
			if (deliveryPointScreen == null)
			{
				deliveryPointScreen = fs as global::DeliveryPointScreen;
			}
		}
		// Screens are handled in a fixed priority: delivery point, mission failed, mission
		// completed, achievements, abort popup, message box, dialog, mission, credits, title, top
		// menu, then a running level. Only the first one present is handled, and if it is not idle
		// the key does nothing.
		if (deliveryPointScreen != null)
		{
			if (deliveryPointScreen.state != global::FlashScreen.STATE_IDLE)
			{
				return;
			}
			deliveryPointScreen.onBack(null);
		}
		else if (missionFailedScene != null)
		{
			if (missionFailedScene.state != global::FlashScreen.STATE_IDLE)
			{
				return;
			}
			missionFailedScene.onClickBack(null);
		}
		else if (missionCompletedScene != null)
		{
			if (missionCompletedScene.state != global::FlashScreen.STATE_IDLE)
			{
				return;
			}
			missionCompletedScene.onClickBack(null);
		}
		else if (achievementScreen != null)
		{
			if (achievementScreen.state != global::FlashScreen.STATE_IDLE)
			{
				return;
			}
			achievementScreen.onClickBack(null);
		}
		else if (abortPopScreen != null)
		{
			if (abortPopScreen.state != global::FlashScreen.STATE_IDLE)
			{
				return;
			}
			// A message box over the abort popup is confirmed with yes. A message box without the
			// popup is answered no in the next branch.
			if (msgBoxScreen != null)
			{
				if (msgBoxScreen.state != global::FlashScreen.STATE_IDLE)
				{
					return;
				}
				msgBoxScreen.onYes(null);
			}
			else
			{
				abortPopScreen.onAbort(null);
			}
		}
		else if (msgBoxScreen != null)
		{
			if (msgBoxScreen.state != global::FlashScreen.STATE_IDLE)
			{
				return;
			}
			msgBoxScreen.onNo(null);
		}
		else if (dialogScreen != null)
		{
			if (dialogScreen.state != global::FlashScreen.STATE_IDLE)
			{
				return;
			}
			dialogScreen.onClickNext(null);
		}
		else if (missionScene != null)
		{
			if (missionScene.state != global::FlashScreen.STATE_IDLE)
			{
				return;
			}
			missionScene.onClickBack(null);
		}
		else if (creditScene != null)
		{
			if (creditScene.state != global::FlashScreen.STATE_IDLE)
			{
				return;
			}
			creditScene.onClickBack(null);
		}
		else if (titleScene != null)
		{
			if (titleScene.state != global::FlashScreen.STATE_IDLE)
			{
				return;
			}
			// Back on an idle title screen quits the application.
			global::UnityEngine.Application.Quit();
			global::UnityEngine.Debug.Log("Quit!");
		}
		else if (menuTopScreen != null)
		{
			if (menuTopScreen.state != global::FlashScreen.STATE_IDLE)
			{
				return;
			}
			menuTopScreen.onClickQuit(null);
		}
		else if (global::DM_Game.instance.started && !global::DM_Game.instance.completed)
		{
			// With no matching screen, a level that has started and not completed is paused
			// through the in-game screen.
			global::DM_Game.instance.ingame.onClickPause(null);
		}
	}
}
