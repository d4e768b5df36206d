// The game's texts by id, in the language chosen when they load.
using System.Globalization;

public class TextFactory
{
	private static TextFactory _instance;
	public string language;
	private string[] _texts;

	public static void CreateInstance(TextFactory factory)
	{
		_instance = factory;
		factory.LoadTexts();
	}

	public static TextFactory getinstance()
	{
		return _instance;
	}

	// The device's language where there are texts for it, unless the default one is forced.
	public void LoadTexts()
	{
		string device = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		language = VersionInfo.defaultLanguage;
		if (!VersionInfo.defaultLanguageForcedOnLoad && GetTexts(device) != null)
			language = device;
		_texts = GetTexts(language);
	}

	// The texts of a language by id, or null when there are none in it.
	protected virtual string[] GetTexts(string language)
	{
		return null;
	}

	public string GetText(int id)
	{
		return _texts[id];
	}
}

public class DM_TextFactory : TextFactory
{
	public const int ID_INAPP_FAILED = 0;
	public const int ID_INAPP_SUCCESS = 1;
	public const int ID_DIALOG_INTRO_1 = 2;
	public const int ID_DIALOG_INTRO_2 = 3;

	protected override string[] GetTexts(string language)
	{
		if (language == "en")
			return new string[] { "The purchase could not be completed.", "Thank you! Your gold has been added.", "A parcel is waiting across town.", "Deliver it, whatever stands in the way." };
		if (language == "fr")
			return new string[] { "L'achat n'a pas pu aboutir.", "Merci ! Votre or a été ajouté.", "Un colis attend à l'autre bout de la ville.", "Livrez-le, quoi qu'il arrive." };
		return null;
	}
}
