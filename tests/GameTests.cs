/*
 * Drives the whole game through Harness and the frame loop and checks its rules: start-up and save
 * reload, message boxes and their callbacks, the Android back key on each kind of screen, the
 * screen manager, level launch, cash and kill bonuses, level start and end, pause, enemy timing,
 * tutorials, dialogs and floor lines. Screens are followed through the states IN, IDLE and OUT: a
 * shown screen becomes IDLE after TRANSITION_FRAMES frames, and a closed one leaves the active
 * list after as many more. Most tests begin with Harness.Start and reach the game through the
 * static accessors below.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static DM_ScreenFactory;
using static DM_TextFactory;

public class GameTests
{
	const int IN = FlashScreen.STATE_IN, IDLE = FlashScreen.STATE_IDLE, OUT = FlashScreen.STATE_OUT;
	static DM_Game G => DM_Game.instance;
	static ScreenManager SM => ScreenManager.getinstance();
	static int F => FlashScreen.TRANSITION_FRAMES;
	static object[] Active => All<object>();
	/// <summary>
	/// Factory objects the screen manager currently holds active, filtered by type.
	/// </summary>
	static T[] All<T>() => SM.activeFactoryObjects.OfType<T>().ToArray();
	static string Text(int id) => TextFactory.getinstance().GetText(id);
	/// <summary>
	/// Wraps a lambda in the game's Callback, with its other two arguments null.
	/// </summary>
	static Callback Cb(Action a) => new Callback(new CompilerGenerated.VoidCallable(a), null, null);
	static MetaLevel Level1 => (MetaLevel)AllMetaLevels.levels[1];

	/// <summary>
	/// Shows a screen and runs one full transition, so it returns the screen IDLE; the
	/// credit-screen check below shows that F - 1 frames still leave it IN.
	/// </summary>
	static FlashScreen Show(int id)
	{
		var s = SM.ShowScreen(id);
		Player.Run(F);
		return s;
	}

	// Escape held for two frames: DM_Game.Update calls OnBackAndroid once.
	static void Back()
	{
		// SetKey stamps the press for the next frame, so GetKeyDown is true in the first of the
		// two frames and false in the second.
		Input.SetKey(KeyCode.Escape, true);
		Player.Run(2);
		Input.SetKey(KeyCode.Escape, false);
	}

	[Fact]
	public void StartShowsTitleHidesHeroFollowsMouseRestoresSave()
	{
		// 1136x640: x offset (1136 - 1024*640/768) * 0.5 * 768/640 = 169.6 -> 169, y offset 0.
		foreach (var (w, h, size) in new[] { (1024, 768, "1024/768"), (1136, 640, "1362/768") })
		{
			Harness.Start(w, h);
			// The start-up log names the stage size: at 1136x640, 1024 + 2 * 169 = 1362 by 768.
			Assert.Contains(size, Harness.log.ToString());
			Assert.Equal(IDLE, All<TitleScreen>().Single().state);
			Assert.Same(G.ingame, All<IngameScreen>().Single());
			Assert.Same(AllMetaLevels.LevelScreen, G.metaLevel);
			Assert.False(G.GetPlayer1().animationContainer.visible);
		}
		// The mouse y is flipped against the 640-pixel height left by the loop: 640 - 200 = 440.
		Input.mousePosition = new Vector3(100, 200, 0);
		Player.Frame();
		var cursor = DM_Main.getinstance().stage.lastChild;
		Assert.Equal(100, cursor.x);
		Assert.Equal(440, cursor.y);

		DM_GameProgress.getgameProgess().metaProgress.cash = 1234;
		FileManager.getinstance().SaveToExternalAPI();
		// The data path is carried over the reset, so the restarted scene reads the file just
		// saved.
		var path = Application.persistentDataPath;
		Harness.Reset();
		Application.persistentDataPath = path;
		Harness.StartScene();
		Assert.Equal(1234, DM_GameProgress.getgameProgess().metaProgress.cash);
	}

	[Fact]
	public void MsgBoxShowsTextAnswersCallBackAndGoOut()
	{
		Harness.Start();
		int yes = 0, no = 0;
		Callback y = Cb(() => yes++), n = Cb(() => no++);
		DM_Main.ShowMsgBox(ID_INAPP_FAILED);
		var plain = (QuestionBoxScreen)Harness.Top();
		DM_Main.ShowMsgBox(ID_INAPP_SUCCESS, y);
		var withYes = (QuestionBoxScreen)Harness.Top();
		DM_Main.ShowMsgBox(ID_INAPP_FAILED, y, n, 30, QuestionBoxScreen.TYPE_AUTO);
		var both = (QuestionBoxScreen)Harness.Top();
		DM_Main.ShowMsgBoxFromString("Hi", y, n);
		var str = (QuestionBoxScreen)Harness.Top();
		Assert.Equal(Text(ID_INAPP_FAILED), plain.message.text);
		Assert.Equal(Text(ID_INAPP_SUCCESS), withYes.message.text);
		Assert.Equal(30, both.message.size);
		Assert.Equal("Hi", str.message.text);

		// plain has no callbacks, so its No does nothing; withYes's Yes and both's No give one of
		// each, and str's Yes a second yes.
		plain.onNo(null);
		withYes.onYes(null);
		both.onNo(null);
		Assert.Equal((1, 1), (yes, no));
		str.onYes(null);
		Assert.Equal((2, 1), (yes, no));
		// One frame short of the transition all four are OUT but still active; the next frame
		// removes them, leaving the two screens the start put up.
		Player.Run(F - 1);
		Assert.All(new[] { plain, withYes, both, str }, b => { Assert.Equal(OUT, b.state); Assert.Contains(b, Active); });
		Player.Frame();
		Assert.Equal(2, SM.numActive);
	}

	[Fact]
	public void BackClosesIdleScreensInPriorityOrderThenTheTitleQuits()
	{
		Harness.Start();
		int[] order = { ID_DELIVERYPOINT_SCREEN, ID_MISSIONFAILED_SCREEN, ID_MISSIONCOMPLETED_SCREEN, ID_ACHIEVEMENT_SCREEN, ID_MSGBOX_SCREEN, ID_MISSION_SCREEN, ID_CREDIT_SCREEN };
		// Shown from last to first, so s[i] is the screen for order[i] and s[0] is on top.
		var s = order.Reverse().Select(id => SM.ShowScreen(id)).Reverse().ToArray();
		Back(); // still coming in: left alone
		Assert.All(s, x => Assert.Equal(IN, x.state));
		Player.Run(F);
		for (int i = 0; i < s.Length; i++)
		{
			// Each Back closes only the next screen in order; the rest stay IDLE until it has
			// gone.
			Back();
			Assert.Equal(OUT, s[i].state);
			Assert.All(s.Skip(i + 1), x => Assert.Equal(IDLE, x.state));
			Player.Run(F);
			Assert.DoesNotContain(s[i], Active);
		}
		Assert.False(Player.hasQuit);
		// With only the start-up screens left, Back on the title quits.
		Back();
		Assert.True(Player.hasQuit);
		Assert.Contains("Quit!", Harness.log.ToString());
	}

	[Fact]
	public void BackOnAbortPopupMsgBoxAndDialog()
	{
		Harness.Start();
		int yes = 0, no = 0;
		Callback y = Cb(() => yes++), n = Cb(() => no++);
		var pop = Show(ID_ABORTPOP_SCREEN);
		// Back answers this box, over the abort popup, with yes; the same box shown alone below is
		// answered with no.
		DM_Main.ShowMsgBox(ID_INAPP_FAILED, y, n, 24, 0);
		var box = Harness.Top();
		DM_Main.OnBackAndroid(); // box coming in
		Assert.Equal(IN, box.state);
		Player.Run(F);
		DM_Main.OnBackAndroid();
		Assert.Equal((1, 0, OUT, IDLE), (yes, no, box.state, pop.state));
		Player.Run(F);
		// Back on the abort popup ends the level and brings up the bottom menu.
		DM_Main.OnBackAndroid();
		Assert.Equal(OUT, pop.state);
		Assert.True(G.completed);
		Assert.Single(All<MenuBottomScreen>());
		Player.Run(F);

		DM_Main.ShowMsgBox(ID_INAPP_FAILED, y, n, 24, 0);
		Player.Run(F);
		DM_Main.OnBackAndroid();
		Assert.Equal((1, 1), (yes, no));
		Player.Run(F);

		G.ShowDialog(MetaDialogEnum.INTRO, null);
		var d = (DialogScreen)Harness.Top();
		Player.Run(F);
		// Back on a dialog moves to its second line and keeps the dialog open.
		Back();
		Assert.Equal(Text(ID_DIALOG_INTRO_2), d.line.text);
		Assert.True(G.isDialogActive);
	}

	[Fact]
	public void BackQuitsMenuTopAndPausesAStartedLevel()
	{
		Harness.Start();
		SM.RemoveScreen(All<TitleScreen>().Single());
		var top = Show(ID_MENUTOP_SCREEN);
		// Back on the top menu closes it and brings the title back.
		Back();
		Assert.Equal(OUT, top.state);
		var title = All<TitleScreen>().Single();
		Back(); // the title is still coming in
		Assert.False(Player.hasQuit);
		Player.Run(F);
		SM.RemoveScreen(title);

		Back(); // not started
		Assert.Empty(All<PauseScreen>());
		G.StartLevel();
		// Two Backs into a started level leave a single pause screen.
		Back();
		Back();
		Assert.Single(All<PauseScreen>());
		Assert.True(G.paused);
		SM.RemoveScreen(All<PauseScreen>()[0]);
		G.FinishLevel();
		Harness.Top().Close(false);
		Back(); // completed
		Assert.Empty(All<PauseScreen>());
	}

	[Fact]
	public void ScreenManagerShowsByIdRemovesRefreshesTransitions()
	{
		Harness.Start();
		var byId = new (int, Type)[] {
			(ID_TITLE_SCREEN, typeof(TitleScreen)), (ID_MSGBOX_SCREEN, typeof(QuestionBoxScreen)),
			(ID_INGAME_SCREEN, typeof(IngameScreen)), (ID_TUTO_SCREEN, typeof(TutoScreen)),
			(ID_PAUSE_SCREEN, typeof(PauseScreen)), (ID_MISSIONCOMPLETED_SCREEN, typeof(MissionCompletedScreen)),
			(ID_MISSIONFAILED_SCREEN, typeof(MissionFailedScreen)), (ID_MENUBOTTOM_SCREEN, typeof(MenuBottomScreen)),
			(ID_DIALOG_SCREEN, typeof(DialogScreen)), (ID_MENUTOP_SCREEN, typeof(MenuTopScreen)),
			(ID_CREDIT_SCREEN, typeof(CreditScreen)), (ID_MISSION_SCREEN, typeof(MissionScreen)),
			(ID_ACHIEVEMENT_SCREEN, typeof(AchievementScreen)), (ID_ABORTPOP_SCREEN, typeof(AbortPopScreen)),
			(ID_DELIVERYPOINT_SCREEN, typeof(DeliveryPointScreen)) };
		foreach (var (id, type) in byId)
		{
			// With both flags false each screen is IDLE at once, without a transition.
			var s = SM.ShowScreen(id, false, false);
			Assert.IsType(type, s);
				Assert.Equal(IDLE, s.state);
		}
		// The two screens from the start plus one per id.
		Assert.Equal(2 + byId.Length, SM.numActive);
		// Showing the in-game screen again returns the existing one and adds nothing.
		Assert.Same(G.ingame, SM.ShowScreen(ID_INGAME_SCREEN, true, true));
		Assert.Equal(2 + byId.Length, SM.numActive);

		var pause = All<PauseScreen>().Single();
		// The pause screen shown above pauses the game; removing it resumes the game and detaches
		// the screen.
		Assert.True(G.paused);
		SM.RemoveScreen(pause);
		Assert.False(G.paused);
		Assert.Null(pause.parent);
		Assert.DoesNotContain(pause, Active);

		G.metaGameProgess.cash = 77;
		// RefreshAll pushes the new cash into the in-game text.
		SM.RefreshAll();
		Assert.Equal("77", G.ingame.cash.text);

		var c = SM.ShowScreen(ID_CREDIT_SCREEN);
		Player.Run(F - 1);
		Assert.Equal(IN, c.state);
		Player.Frame();
		Assert.Equal(IDLE, c.state);
		c.Close(false);
		Assert.Null(c.parent);
		Assert.DoesNotContain(c, Active);
	}

	[Fact]
	public void LaunchGameReplacesTheLevelAtTheNextUpdate()
	{
		Harness.Start();
		var oldLayer = G.actionLayer;
		var cached = PrefabManager.getInstance().GetPrefabByTextField(G.ingame.cash);
		// Counted beforehand, so the check below sees only the launch's own event.
		int plays = FlurryAndroid.events.Count(e => e == "Num Plays");
		// The launch waits for the next frame: the level screen stays until Player.Frame.
		DM_Main.getinstance().LaunchGame(Level1);
		Assert.Same(AllMetaLevels.LevelScreen, G.metaLevel);
		Player.Frame();
		Assert.Same(Level1, G.metaLevel);
		var hero = G.GetPlayer1();
		Assert.True(hero.animationContainer.visible);
		Assert.Equal(hero.py, G.floorLine.y1);
		Assert.Contains(G.floorLine, G.actionLayer.lines.Cast<object>());
		// The old action layer is emptied and the cached text prefab is rebuilt.
		Assert.Equal(0, oldLayer.lines.length);
		Assert.Equal(plays + 1, FlurryAndroid.events.Count(e => e == "Num Plays"));
		Assert.NotSame(cached, PrefabManager.getInstance().GetPrefabByTextField(G.ingame.cash));
	}

	[Fact]
	public void CashAndKillsCountBonusesAndTrophiesOnce()
	{
		Harness.Start();
		var p = G.metaGameProgess;
		G.ingame.nbComboPoint = 10;
		G.ShowTuto();
		G.AddCash(100); // 100 + 10 * 5%
		Assert.Equal(150, p.cash);
		// The cash gain also closes the tutorial shown just before it.
		Assert.Equal(OUT, All<TutoScreen>().Single().state);
		p.metaHero.metaPerso.metaInventory.equippedCargo.id = 2;
		G.AddCash(100); // 150 * 1.25 = 187.5
		Assert.Equal(150 + 188, p.cash);
		p.metaHero.metaPerso.metaInventory.equippedCargo.id = 3;
		G.AddCash(5); // (floor(2.5) + 5) * 1.5 = 10.5: halves round up
		Assert.Equal(338 + 11, p.cash);

		G.ShowTuto();
		// Trophies 14 to 18 belong to these kill counts; each is given on the kill that reaches
		// its count, and only once.
		int[] at = { 100, 500, 1000, 1500, 2500 };
		for (int i = 0; i < at.Length; i++)
		{
			p.kills = at[i] - 2;
			G.AddKill();
			Assert.DoesNotContain(14 + i, p.trophies);
			G.AddKill();
			Assert.Equal(at[i], p.kills);
			Assert.Contains(14 + i, p.trophies);
		}
		Assert.Equal(new[] { 14, 15, 16, 17, 18 }, p.trophies);
		Assert.All(All<TutoScreen>(), t => Assert.Equal(OUT, t.state));

		// The rank getters read straight from metaStory.
		p.metaStory.numComboRank = 3;
		p.metaStory.numHeadShotRank = 4;
		Assert.Equal((3, 4), (G.numComboRank, G.numHeadShotRank));
	}

	[Fact]
	public void LevelStartsAndEndsOnce()
	{
		foreach (var (end, screen, kills) in new (Action, Type, bool)[] {
			(() => G.FinishLevel(), typeof(MissionCompletedScreen), false),
			(() => G.GameOverLevel(), typeof(MissionFailedScreen), true),
			(() => G.AbortLevel(), typeof(MenuBottomScreen), true) })
		{
			Harness.Start();
			G.metaGameProgess.cash = 42;
			G.StartLevel();
			G.metaGameProgess.cash = 43;
			// The second StartLevel changes nothing: the cash text still shows 42.
			G.StartLevel();
				Assert.Equal("42", G.ingame.cash.text);
			((DM_EnemyManager)G.enemyManager).CreateThugs5();
			Assert.Equal(5, G.enemyActive);
			Assert.False(G.AllEnemyDead());
			G.ShowTuto();
			var tuto = Harness.Top();
			// Each ending marks the level completed and shows its own screen; only AbortLevel
			// closes the tutorial, and only FinishLevel leaves the five thugs alive.
			end();
			Assert.True(G.completed);
			Assert.IsType(screen, Harness.Top());
			Assert.Equal(kills, G.AllEnemyDead());
			Assert.Equal(screen == typeof(MenuBottomScreen) ? OUT : IN, tuto.state);
			int n = SM.numActive;
			// Later end calls add no screen and change no enemy count.
			G.FinishLevel();
			G.GameOverLevel();
			G.AbortLevel();
			Assert.Equal(n, SM.numActive);
			Assert.Equal(kills ? 0 : 5, G.enemyActive);
		}
		// Of these four creations, three count as enemy ammunition.
		foreach (int id in new[] { DM_AmmoFactory.ID_MISSILE_AMMO, DM_AmmoFactory.ID_COCKTAIL_AMMO, DM_AmmoFactory.ID_COCKTAIL_AMMO, 7 })
			G.ammoManager.Create(id);
		Assert.Equal(3, G.enemyAmmoActive);
	}

	[Fact]
	public void PauseHoldsTheLevelUntilCloseAllScreen()
	{
		Harness.Start();
		G.ShowTuto();
		var tuto = Harness.Top();
		G.PauseGame();
		G.PauseGame();
		G.ShowDialog(MetaDialogEnum.INTRO, null); // after the pause screen, which is removed before it
		var dialog = Harness.Top();
		Assert.True(G.paused);
		Assert.Single(All<PauseScreen>());
		Assert.Equal(OUT, tuto.state);
		DM_Main.getinstance().LaunchGame(Level1);
		G.CreateDelay5();
		Player.Run(150);
		Assert.Same(AllMetaLevels.LevelScreen, G.metaLevel); // the pending launch waits
		Assert.Equal(5, G.enemyActive); // CreateDelay5 counts before the pause check

		// CloseAllScreen resumes the game and closes the dialog, and the pending launch then
		// happens on the next frame.
		G.CloseAllScreen();
		Assert.False(G.paused);
		Assert.Empty(All<PauseScreen>());
		Assert.Equal(OUT, dialog.state);
		Player.Frame();
		Assert.Same(Level1, G.metaLevel);
	}

	[Fact]
	public void ThugsAt150TutoUniqueDialogToCallback()
	{
		Harness.Start();
		// The five thugs appear on the 150th frame after CreateDelay5, not the 149th.
		G.CreateDelay5();
		Player.Run(149);
		Assert.Equal(0, G.enemyActive);
		Player.Frame();
		Assert.Equal(5, G.enemyActive);

		G.ShowTuto();
		// A second ShowTuto adds no second tutorial.
		G.ShowTuto();
		var tuto = All<TutoScreen>().Single();
		G.HideTuto();
		Assert.Equal(OUT, tuto.state);

		int done = 0;
		G.ShowDialog(MetaDialogEnum.INTRO, Cb(() => done++));
		var d = (DialogScreen)Harness.Top();
		Assert.True(G.isDialogActive);
		Assert.Equal(Text(ID_DIALOG_INTRO_1), d.line.text);
		// Next steps through the intro's two lines; the callback runs on the click after the last
		// one and the dialog closes.
		d.onClickNext(null);
		Assert.Equal(Text(ID_DIALOG_INTRO_2), d.line.text);
		Assert.Equal(0, done);
		d.onClickNext(null);
		Assert.Equal(1, done);
		Assert.False(G.isDialogActive);
		Assert.Equal(OUT, d.state);
	}

	[Fact]
	public void FloorsJoinTheLinesAndHeroStandsOnLastAdded()
	{
		Harness.Start();
		var lines = G.actionLayer.lines;
		var hero = G.GetPlayer1();
		G.Add2ndFloor();
		var f2 = G.floorLine2;
		// A second Add2ndFloor keeps the first line.
		G.Add2ndFloor();
		Assert.Same(f2, G.floorLine2);
		Assert.Equal(new object[] { G.floorLine, f2 }, lines.Cast<object>());
		Assert.Equal(new object[] { G.floorLine, f2 }, G.floorArray.Cast<object>());
		G.AddRicochetFloor();
		// The ricochet floor joins the lines but not floorArray; the hero stands on it until it is
		// removed, then goes back to floor 2.
		Assert.Same(lines[2], hero.floor);
		Assert.Equal(2, G.floorArray.length);
		G.RemoveRicochetFloor();
		Assert.Same(f2, hero.floor);
		G.remove2ndFloor();
		// Removing twice, like removing the ricochet floor twice below, leaves only the ground
		// line.
		G.remove2ndFloor();
		Assert.Null(G.floorLine2);
		Assert.Equal(new object[] { G.floorLine }, lines.Cast<object>());
		Assert.Equal(new object[] { G.floorLine }, G.floorArray.Cast<object>());
		G.AddRicochetFloor();
		G.RemoveRicochetFloor();
		G.RemoveRicochetFloor();
		Assert.Same(G.floorLine, hero.floor);
		G.Add2ndFloor();
		// After a new level the second floor is built on its fresh action layer.
		DM_Main.getinstance().LaunchGame(Level1);
		Player.Frame();
		G.Add2ndFloor();
		Assert.Equal(new object[] { G.floorLine, G.floorLine2 }, G.actionLayer.lines.Cast<object>());
		Assert.Equal(new object[] { G.floorLine, G.floorLine2 }, G.floorArray.Cast<object>());
	}
}
