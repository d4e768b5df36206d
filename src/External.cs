// The outside services as the game sees them: the premium store, achievements and scores, and the
// items and ids each service knows them by.

public interface IPremiumAPIController
{
	/// <summary>
	/// Takes the root clip and two callbacks; which callback runs is up to the implementation.
	/// </summary>
	void Connect(MovieClip root, Callback success, Callback error);
	void ShowItem(MetaExternalPremiumItem m);
	bool IsLastItemPurchased(MetaExternalPremiumItem m);
}

public interface IAchievementAPI
{
}

public interface IScoreAPI
{
}

public class ExternalAPIManager
{
	/// <summary>
	/// Null until SetPremiumAPI is called; getpremiumAPI returns null before then.
	/// </summary>
	private static IPremiumAPIController _premiumAPI;

	public static void SetPremiumAPI(IPremiumAPIController api)
	{
		_premiumAPI = api;
	}

	public static IPremiumAPIController getpremiumAPI()
	{
		return _premiumAPI;
	}
}

/// <summary>
/// One purchasable item, with its id on each of three stores.
/// </summary>
public class MetaExternalPremiumItem
{
	public string idAmazonIAP;
	public string idGoogleIAP;
	public string idAppStore;

	public MetaExternalPremiumItem(string idAmazonIAP, string idGoogleIAP, string idAppStore)
	{
		this.idAmazonIAP = idAmazonIAP;
		this.idGoogleIAP = idGoogleIAP;
		this.idAppStore = idAppStore;
	}
}

public class MetaExternalItemEnum
{
	/// <summary>
	/// Each gold item uses the same id on all three stores.
	/// </summary>
	public static MetaExternalPremiumItem META_GOLD1 = new MetaExternalPremiumItem("gold1", "gold1", "gold1");
	public static MetaExternalPremiumItem META_GOLD2 = new MetaExternalPremiumItem("gold2", "gold2", "gold2");
	public static MetaExternalPremiumItem META_GOLD3 = new MetaExternalPremiumItem("gold3", "gold3", "gold3");
	public static MetaExternalPremiumItem META_GOLD4 = new MetaExternalPremiumItem("gold4", "gold4", "gold4");
	public static MetaExternalPremiumItem META_GOLD5 = new MetaExternalPremiumItem("gold5", "gold5", "gold5");
}

public class MetaExternalAchievement
{
	/// <summary>
	/// The achievement's id on Game Center.
	/// </summary>
	public string idGameCenter;

	public MetaExternalAchievement(string idGameCenter)
	{
		this.idGameCenter = idGameCenter;
	}
}

public class MetaExternalScoreboard
{
	public string idBoardGameCenter;

	public MetaExternalScoreboard(string idBoardGameCenter)
	{
		this.idBoardGameCenter = idBoardGameCenter;
	}
}
