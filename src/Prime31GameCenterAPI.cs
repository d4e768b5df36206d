/*
 * Connects to Game Center through the Prime31 plugin for achievements and leaderboards. The
 * constructor hosts the plugin's components on a new GameObject and subscribes to the
 * authentication, score loading and achievement report events. Connect starts local-player
 * authentication and stores callbacks that the login events fire once. Achievements are queued and
 * reported one at a time: bestowAchievement starts the queue when nothing is pending, and the
 * success or failure of each report triggers the next.
 */
using System;
using UnityEngine;
using Prime31;

[System.Serializable]
public class Prime31GameCenterAPI : IAchievementAPI, IScoreAPI
{
	private GameCenterManager _gameCenterManager;
	private GameCenterEventListener _gameCenterEventListener;
	private bool _connected;
	private UnityScript.Lang.Array _achievementsQueue;
	private MetaExternalAchievement _pendingAch;
	private Callback _onLogin;
	private Callback _onLoginFailed;
	/// <summary>
	/// One-shot: onScoresLoaded clears it after calling it, so it must be set again before each
	/// score load.
	/// </summary>
	public Callback onScoreReceived;
	
	public Prime31GameCenterAPI()
	{
		_achievementsQueue = new UnityScript.Lang.Array();
		GameObject o = new GameObject("GameCenterManager");
		
		_gameCenterManager = o.AddComponent<GameCenterManager>();
		_gameCenterEventListener = o.AddComponent<GameCenterEventListener>();
		
		GameCenterManager.playerAuthenticated += onLogin;
		GameCenterManager.playerFailedToAuthenticate  += onLoginFailed;
		
		GameCenterManager.scoresLoaded += scores => onScoresLoaded();
		
		GameCenterManager.reportAchievementFinished += id => onAchSuccess();
		GameCenterManager.reportAchievementFailed += error => onAchError();
		
	}
	
	public virtual void Connect(MovieClip root, Callback success, Callback error)
	{
		GameCenterBinding.authenticateLocalPlayer();
		_onLogin = success;
		_onLoginFailed = error;
		
	}
	
	//When Prime31 has scores and is done receiving them
	public virtual void onScoresLoaded()
	{
		if(onScoreReceived != null)
		{
			onScoreReceived.DoCallback();
			onScoreReceived = null;
		}
	}
	
	public virtual void onLogin()	{	
Debug.Log("Ah ben citron !!!");
		_connected = true;
		if(_onLogin != null)_onLogin.DoCallback();
		_onLogin = null;
	}
	
	public virtual void onLoginFailed(string error)	{	
	
Debug.Log("Ah ben citron ERREUR!!!");
		if(_onLoginFailed != null)
		{
			_onLoginFailed.DoCallback();
			// On a failure with a callback set, authentication is retried at once; the callback is
			// then cleared, so a second failure does not retry again.
			GameCenterBinding.authenticateLocalPlayer();
		}
		_onLoginFailed = null;
	}
	
	public virtual bool getconnected(){	return _connected;}
	public virtual bool getloggedIn(){	return GameCenterBinding.isPlayerAuthenticated();}

	public virtual string getnameOfSystem(){	return "prime31"	;}
	
	public virtual void bestowAchievement(MetaExternalAchievement m)
	{
		_achievementsQueue.push(m);
			// Starts reporting only when idle; otherwise the success or failure handler of the
			// current report picks this achievement up.
			if(_pendingAch == null)nextAch();
	}
	
	public virtual void nextAch()
	{
		if(_achievementsQueue.length >0)
		{
			_pendingAch = (MetaExternalAchievement)_achievementsQueue.shift();
			// Each achievement is reported at 100 percent, fully complete.
			GameCenterBinding.reportAchievement(_pendingAch.idGameCenter, 100);
		}else
		{
			// Clearing this marks the queue idle, so the next bestowAchievement starts reporting
			// again.
			_pendingAch = null;
		}
	}
	
	public virtual void onAchSuccess()
	{
		nextAch();
	}
	
	public virtual void onAchError()
	{
		nextAch();
	}
	public virtual void ShowAchievement()
	{
		GameCenterBinding.showAchievements();
	}
	
	public virtual void SendScore(int score,object extra,MetaExternalScoreboard m)
	{
		GameCenterBinding.reportScore(score,m.idBoardGameCenter);
	}
	
	public virtual void SendLevel(int level,object extra)
	{
	}
	
	public virtual void ShowHighscore(MetaExternalScoreboard m)
	{
		GameCenterBinding.showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope.Today, m.idBoardGameCenter);
	}
	
	public virtual bool getcanShowHighscore()
	{
		return true;
	}
	
	
	
}
