/*
 * Runs one level of play on top of the base Game. It counts kills and cash into the saved
 * progress, owns the invisible floor lines used by the physics, and opens the end, pause, dialog
 * and tutorial screens. Per-level state lives in _started and _completed: LevelLoaded resets both,
 * and they make StartLevel and the three end calls act once per level. Update drives a delayed
 * enemy spawn and the cursor, and forwards Escape to DM_Main.OnBackAndroid. When the base update
 * leaves the game uninitialised, Update runs the callback left by DestroyAndCall.
 */
#pragma warning disable 109, 114, 219, 162
[global::System.Serializable]
public class DM_Game : Game
{
	
	/// <summary>
	/// Set by the constructor to the latest DM_Game; DM_Main.OnBackAndroid reads it to pause a
	/// running level.
	/// </summary>
	[global::System.NonSerialized]
	public static global::DM_Game instance;
	
	private global::DM_Main _main;
	
	private global::IngameScreen _ingame;
	
	/// <summary>
	/// Stored by DestroyAndCall and run once by Update after teardown. DM_Main.LaunchGame uses it
	/// to reload a level once the current one is destroyed.
	/// </summary>
	private global::Callback _afterDestroy;
	
	private bool _started;
	
	/// <summary>
	/// Reset by LevelLoaded. It guards FinishLevel, GameOverLevel and AbortLevel, so whichever is
	/// called first is the only one to show its screen.
	/// </summary>
	private bool _completed;
	
	private global::DialogScreen _dialogScreen;
	
	private global::CursorManager _cursorManager;
	
	/// <summary>
	/// Main floor, created on the first level load and reused afterwards. Destroy takes it off the
	/// action layer but keeps the object.
	/// </summary>
	private global::Line _floorLine;
	
	private global::Line _floorLine2;
	
	private global::Line _ricochetLine;
	
	/// <summary>
	/// Lines exposed through floorArray: the main floor, plus the second floor while it exists. The
	/// ricochet line is never added here.
	/// </summary>
	private global::LineArray _floorArray;
	
	/// <summary>
	/// Set by CreateDelay5. While it is true, Update counts calls in _enemyBoss1Counter until the
	/// spawn fires.
	/// </summary>
	private bool _createEnemyBoss1;
	
	private double _enemyBoss1Counter;
	
	private global::TutoScreen _tutoScreen;
	
	public DM_Game(global::DM_Main main) : base()
	{
		this._floorArray = new global::LineArray();
		this._main = main;
		this._cursorManager = new global::CursorManager(main.stage);
		this._createEnemyBoss1 = false;
		this._enemyBoss1Counter = 0;
		global::DM_Game.instance = this;
	}
	
	
	/// <summary>
	/// Key codes that confirm. The numeric codes are the same as those in KEYS_JUMP and KEYS_SHOOT,
	/// so any jump or shoot key also confirms.
	/// </summary>
	[global::System.NonSerialized]
	public static global::UnityScript.Lang.Array KEYS_OK = new global::UnityScript.Lang.Array(new int[]{global::Keyboard.ENTER, global::Keyboard.SPACE, 90, 75, 88, 76});
	
	[global::System.NonSerialized]
	public static global::UnityScript.Lang.Array KEYS_CANCEL = new global::UnityScript.Lang.Array(new int[]{global::Keyboard.BACKSPACE});
	
	[global::System.NonSerialized]
	public static global::UnityScript.Lang.Array KEYS_JUMP = new global::UnityScript.Lang.Array(new int[]{90, 75});
	
	[global::System.NonSerialized]
	public static global::UnityScript.Lang.Array KEYS_SHOOT = new global::UnityScript.Lang.Array(new int[]{88, 76});
	
	[global::System.NonSerialized]
	public static global::UnityScript.Lang.Array KEYS_LEFT = new global::UnityScript.Lang.Array(new int[]{37, 65});
	
	[global::System.NonSerialized]
	public static global::UnityScript.Lang.Array KEYS_RIGHT = new global::UnityScript.Lang.Array(new int[]{39, 68});
	
	[global::System.NonSerialized]
	public static global::UnityScript.Lang.Array KEYS_UP = new global::UnityScript.Lang.Array(new int[]{38, 87});
	
	[global::System.NonSerialized]
	public static global::UnityScript.Lang.Array KEYS_DOWN = new global::UnityScript.Lang.Array(new int[]{40, 83});
	
	[global::System.NonSerialized]
	public static global::UnityScript.Lang.Array KEYS_PAUSE = new global::UnityScript.Lang.Array(new int[]{80, 79});
	
	public override void  Init(global::MetaGame metaGame)
	{
		base.Init(metaGame);
		// Runs after base.Init: the crosshair becomes the default cursor and is applied at once.
		this._cursorManager.defaultAnimId = global::DM_AnimationFactory.ID_CURSOR_CROSSHAIR;
		this._cursorManager.SwitchToDefault();
	}
	
	
	public override void  CreateInGame()
	{
		global::UnityEngine.Debug.Log("CreateInGame Start");
		// The result is cast with as, so _ingame is null if the factory returns another screen
		// type.
		this._ingame = global::ScreenManager.getinstance().ShowScreen(global::DM_ScreenFactory.ID_INGAME_SCREEN, false, true) as global::IngameScreen;
		global::UnityEngine.Debug.Log("CreateInGame End");
	}
	
	
	public override void  CreateDelay5()
	{
		// Only arms the timer; the enemies appear 150 Update calls later. Calling again while
		// armed sets the flag again but does not restart the count.
		this._createEnemyBoss1 = true;
	}
	
	
	public override void  ShowTuto()
	{
		// Prevents a second tutorial screen from opening while one is shown.
		if (this._tutoScreen == null)
		{
			this._tutoScreen = global::ScreenManager.getinstance().ShowScreen(global::DM_ScreenFactory.ID_TUTO_SCREEN) as global::TutoScreen;
		}
	}
	
	
	public override void  HideTuto()
	{
		if (this._tutoScreen != null)
		{
			// The field is cleared after closing so that a later ShowTuto opens a fresh screen.
			// AddCash, AddKill, PauseGame and AbortLevel all call this.
			this._tutoScreen.Close(true);
			this._tutoScreen = null;
		}
	}
	
	
	public override void  Update()
	{
		if (this._createEnemyBoss1)
		{
			// Counted before the pause check, so the delay keeps running while the game is paused.
			// Example: armed at 0, the counter reaches 150 on the 150th call, CreateThugs5 fires,
			// and the counter returns to 0.
			this._enemyBoss1Counter += 1;
			if (this._enemyBoss1Counter >= 150)
			{
				this._enemyBoss1Counter = 0;
				this._createEnemyBoss1 = false;
				(this.enemyManager as global::DM_EnemyManager).CreateThugs5();
			}
		}
		// The cursor and the Escape key are handled before the pause return, so the back key still
		// works while paused.
		this._cursorManager.Update(this);
		if (global::UnityEngine.Input.GetKeyDown(global::UnityEngine.KeyCode.Escape))
		{
			global::DM_Main.OnBackAndroid();
		}
		if (this.paused)
		{
			return;
		}
		base.Update();
		// When the base update leaves the game uninitialised, the pending callback runs once and
		// is then dropped, so later updates cannot fire it again.
		if (!this.isInit)
		{
			if (this._afterDestroy != null)
			{
				this._afterDestroy.DoCallback();
				this._afterDestroy = null;
			}
		}
		else
		{
			(this.levelEventManager.GetCurrentLevelEvent() as global::DM_LevelEvent).PlaceGradient();
		}
	}
	
	
	public override void  CloseAllScreen()
	{
		// Walks from the last active screen down to the first. Dialogs are closed, pause screens
		// are removed, and all other screens stay. If a call removes its entry, the indexes still
		// to visit do not shift.
		for (int i = global::ScreenManager.getinstance().numActive - 1; i >= 0; i--)
		{
			global::DialogScreen d = global::ScreenManager.getinstance().activeFactoryObjects[i] as global::DialogScreen;
			global::PauseScreen p = global::ScreenManager.getinstance().activeFactoryObjects[i] as global::PauseScreen;
			if (d != null)
			{
				d.Close(true);
			}
			if (p != null)
			{
				global::ScreenManager.getinstance().RemoveScreen(p);
			}
		}
	}
	
	
	public override void  AddCash(double n)
	{
		// The combo bonus is 5% of n per combo point, floored, plus n. Example: 10 combo points
		// and n = 100 give floor(50) + 100 = 150. A cargo modifier of 0.2 then adds 30, so 180 is
		// added to cash after rounding.
		float bonus = (float)(global::Math.floor((float)(this.ingame.nbComboPoint * 0.05f * n)) + n);
		float cashModifier = global::GameConstants.GetCashModifier((this.GetPlayer1() as global::Hero).metaHero.metaPerso.metaInventory.equippedCargo.id);
		bonus += bonus * cashModifier;
		bonus = (float)global::Math.round(bonus);
		this.metaGameProgess.cash = (int)(this.metaGameProgess.cash + bonus);
		this.HideTuto();
	}
	
	
	public override void  AddKill()
	{
		// Every threshold (100, 500, 1000, 1500 and 2500) is tested on each kill. Once a threshold
		// is passed, its trophy is requested again on every later kill.
		this.metaGameProgess.kills = this.metaGameProgess.kills + 1;
		if (this.metaGameProgess.kills >= 100)
		{
			global::AchievementManager.getinstance().BestowAchievement(global::MetaTrophyEnum.TROPHY_14);
		}
		if (this.metaGameProgess.kills >= 500)
		{
			global::AchievementManager.getinstance().BestowAchievement(global::MetaTrophyEnum.TROPHY_15);
		}
		if (this.metaGameProgess.kills >= 1000)
		{
			global::AchievementManager.getinstance().BestowAchievement(global::MetaTrophyEnum.TROPHY_16);
		}
		if (this.metaGameProgess.kills >= 1500)
		{
			global::AchievementManager.getinstance().BestowAchievement(global::MetaTrophyEnum.TROPHY_17);
		}
		if (this.metaGameProgess.kills >= 2500)
		{
			global::AchievementManager.getinstance().BestowAchievement(global::MetaTrophyEnum.TROPHY_18);
		}
		this.HideTuto();
	}
	
	
	public override int numComboRank
	{
		get
		{
			return this.metaGameProgess.metaStory.numComboRank;
		}
	}
	
	
	public override int numHeadShotRank
	{
		get
		{
			return this.metaGameProgess.metaStory.numHeadShotRank;
		}
	}
	
	
	public override void  DestroyAndCall(global::Callback c)
	{
		this._afterDestroy = c;
		// The stored callback is run later by Update, not here.
		this.DestroyAfterUpdate();
	}
	
	
	protected override void  Destroy()
	{
		// Lines are taken off the action layer before base.Destroy, and caches are cleared last.
		// _floorLine stays allocated so the next LevelLoaded can reuse it.
		if (this.actionLayer != null)
		{
			this.actionLayer.RemoveLine(this._floorLine);
		}
		if (this.actionLayer != null && this._floorLine2 != null)
		{
			this.remove2ndFloor();
		}
		base.Destroy();
		this._main.ClearAllCaches();
	}
	
	
	protected override void  LevelLoaded(global::Callback c)
	{
		base.LevelLoaded(c);
		// Each load reopens the level for StartLevel and for the end calls.
		this._started = false;
		this._completed = false;
		// The first load creates the floor and pushes it into _floorArray once. Later loads only
		// move it to the player's current y, ReInit it and put it back on the layer that Destroy
		// took it from.
		if (this._floorLine == null)
		{
			this._floorLine = global::PhysicManager.getinstance().CreateLine(-2000, 2000, this.GetPlayer1().py, this.GetPlayer1().py, false, false);
			this._floorArray.push(this._floorLine);
		}
		this._floorLine.y1 = this._floorLine.y2 = this.GetPlayer1().py;
		this._floorLine.ReInit();
		this.actionLayer.AddLine(this._floorLine);
		// Forces a garbage collection once the level is built, then logs a play.
		global::System.GC.Collect();
		global::DM_Main.Record("Num Plays");
		this.RefreshQuality();
	}
	
	
	public override void  PauseGame()
	{
		if (this.paused)
		{
			// If the game is already paused, no second pause screen opens.
			return;
		}
		global::ScreenManager.getinstance().ShowScreen(global::DM_ScreenFactory.ID_PAUSE_SCREEN);
		this.HideTuto();
	}
	
	
	private void  onFocusOut(global::UnityEngine.Event e)
	{
		if (this.paused)
		{
		}
	}
	
	
	public override void  RefreshQuality()
	{
		if (!this.levelEditorMode)
		{
			global::UnityScript.Lang.Array a = new global::UnityScript.Lang.Array(this.levelManager.GetAllLayers());
		}
	}
	
	
	public override void  Add2ndFloor()
	{
		// Only one second floor can exist at a time; a repeat call does nothing.
		if (this._floorLine2 != null)
		{
			return;
		}
		// Created at y 100, then moved to y 0 and ReInit'ed before it joins the layer and
		// _floorArray.
		this._floorLine2 = global::PhysicManager.getinstance().CreateLine(-2000, 2000, 100, 100, false, false);
		this._floorLine2.y1 = this._floorLine2.y2 = 0;
		this._floorLine2.ReInit();
		this.actionLayer.AddLine(this._floorLine2);
		this._floorArray.push(this._floorLine2);
	}
	
	
	public override void  remove2ndFloor()
	{
		if (this._floorLine2 == null)
		{
			return;
		}
		// Undoes Add2ndFloor in both places. Nulling the field lets Add2ndFloor create a new line
		// later.
		this._floorArray.RemoveObject(this._floorLine2);
		this.actionLayer.RemoveLine(this._floorLine2);
		this._floorLine2 = null;
	}
	
	
	public override void  AddRicochetFloor()
	{
		// Built like the second floor but kept out of _floorArray. Actor collisions are refreshed
		// after the line is added and again after it is removed.
		this._ricochetLine = global::PhysicManager.getinstance().CreateLine(-2000, 2000, 100, 100, false, false);
		this._ricochetLine.y1 = this._ricochetLine.y2 = 0;
		this._ricochetLine.ReInit();
		this.actionLayer.AddLine(this._ricochetLine);
		this.UpdateAllActorColision();
	}
	
	
	public override void  RemoveRicochetFloor()
	{
		if (this._ricochetLine == null)
		{
			return;
		}
		this.actionLayer.RemoveLine(this._ricochetLine);
		this._ricochetLine = null;
		this.UpdateAllActorColision();
	}
	
	
	public override void  StartLevel()
	{
		if (this._started)
		{
			return;
		}
		this._started = true;
		// Refreshes the in-game screen only on the first call of each level.
		this.ingame.Refresh();
	}
	
	
	public override bool  AllEnemyDead()
	{
		// True when the enemy manager's count is zero or below.
		return this.enemyActive <= 0;
	}
	
	
	public override void  FinishLevel()
	{
		if (this._completed)
		{
			return;
		}
		this._completed = true;
		global::ScreenManager.getinstance().ShowScreen(global::DM_ScreenFactory.ID_MISSIONCOMPLETED_SCREEN);
	}
	
	
	public override void  GameOverLevel()
	{
		if (this._completed)
		{
			return;
		}
		// The flag is set before the enemies are killed and before the failure screen opens.
		this._completed = true;
		(this.enemyManager as global::DM_EnemyManager).KillAll();
		global::ScreenManager.getinstance().ShowScreen(global::DM_ScreenFactory.ID_MISSIONFAILED_SCREEN);
	}
	
	
	public override void  AbortLevel()
	{
		if (this._completed)
		{
			return;
		}
		// Same sequence as GameOverLevel, but it returns to the bottom menu and also hides the
		// tutorial.
		this._completed = true;
		(this.enemyManager as global::DM_EnemyManager).KillAll();
		global::ScreenManager.getinstance().ShowScreen(global::DM_ScreenFactory.ID_MENUBOTTOM_SCREEN);
		this.HideTuto();
	}
	
	
	public override void  ShowDialog(global::MetaDialog metaDialog, global::Callback callback)
	{
		// The screen is kept so that isDialogActive can inspect it. It is never cleared here, so
		// isDialogActive relies on its metaInfo.
		this._dialogScreen = global::ScreenManager.getinstance().ShowScreen(global::DM_ScreenFactory.ID_DIALOG_SCREEN) as global::DialogScreen;
		this._dialogScreen.SetDialog(metaDialog, callback);
	}
	
	
	public override int enemyActive
	{
		get
		{
			return (this.enemyManager as global::DM_EnemyManager).numEnemies;
		}
	}
	
	
	public override int enemyAmmoActive
	{
		get
		{
			int returnValue = 0;
			// Counts only missile and cocktail rounds that are currently active.
			returnValue += this.ammoManager.GetNbActiveById(global::DM_AmmoFactory.ID_MISSILE_AMMO);
			returnValue += this.ammoManager.GetNbActiveById(global::DM_AmmoFactory.ID_COCKTAIL_AMMO);
			return returnValue;
		}
	}
	
	
	public override bool isDialogActive
	{
		get
		{
			// True only when a dialog screen has been shown and its metaInfo is still set.
			bool returnValue = this._dialogScreen != null;
			if (returnValue)
			{
				returnValue = this._dialogScreen.metaInfo != null;
			}
			return returnValue;
		}
	}
	
	
	public override global::MetaGameProgress metaGameProgess
	{
		get
		{
			// Not stored on this object; each read goes through DM_GameProgress.
			return global::DM_GameProgress.getgameProgess().metaProgress;
		}
	}
	
	
	public override global::DM_Main main
	{
		get
		{
			return this._main;
		}
	}
	
	
	public override bool started
	{
		get
		{
			return this._started;
		}
	}
	
	
	public override bool completed
	{
		get
		{
			return this._completed;
		}
	}
	
	
	public override global::IngameScreen ingame
	{
		get
		{
			return this._ingame;
		}
	}
	
	
	public override global::Line floorLine
	{
		get
		{
			return this._floorLine;
		}
	}
	
	
	public override global::LineArray floorArray
	{
		get
		{
			return this._floorArray;
		}
	}
	
	
	public override global::Line floorLine2
	{
		get
		{
			return this._floorLine2;
		}
		set
		{
			this._floorLine2 = value;
		}
	}
	
	
	public override global::DM_MetaLevel DMMetaLevel
	{
		get
		{
			return this.metaLevel as global::DM_MetaLevel;
		}
	}
}
