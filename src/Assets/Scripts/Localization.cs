/*
 * Chooses a UI language from the device setting and a saved preference. It then loads that
 * language's column of the "Localization" XML resource into a key-to-text dictionary served by
 * Get. Load can be called again to switch language, because it clears and refills the whole table.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;
using System;


public static class Localization
{
#region Enums

	public enum Languages
	{
		en,
		ru,
		sp,
		ch,
		jp,
		ua,
	}

#endregion

#region Fields
	public static Languages CurrentLanguage;
	public static Languages DeviceLanguage;
	public static bool UnsupportedLanguage;

	private static Dictionary<string, string> dict;

#endregion

#region Methods

	static Localization()
	{
		dict = new Dictionary<string, string>();

		SystemLanguage systemLanguage = Application.systemLanguage;
		// True for any system language other than the six listed; DeviceLanguage then stays
		// English.
		UnsupportedLanguage = systemLanguage != SystemLanguage.English && systemLanguage != SystemLanguage.Russian 
			&& systemLanguage != SystemLanguage.Spanish && systemLanguage  != SystemLanguage.Chinese 
				&& systemLanguage  != SystemLanguage.Japanese && systemLanguage  != SystemLanguage.Ukrainian;

		DeviceLanguage = Languages.en;
		if(systemLanguage == SystemLanguage.Russian)
			DeviceLanguage = Languages.ru;
		else if(systemLanguage == SystemLanguage.Spanish)
			DeviceLanguage = Languages.sp;
		else if(systemLanguage == SystemLanguage.Chinese)
			DeviceLanguage = Languages.ch;
		else if(systemLanguage == SystemLanguage.Japanese)
			DeviceLanguage = Languages.jp;
		else if(systemLanguage == SystemLanguage.Ukrainian)
			DeviceLanguage = Languages.ua;

		string saveLanguage  = string.Empty;
		if(PlayerPrefs.HasKey("Language"))
		{
			saveLanguage = PlayerPrefs.GetString("Language");
		}
		// Enum.Parse throws if the saved name is not a Languages member.
		if(saveLanguage  != string.Empty)
			CurrentLanguage = (Languages)System.Enum.Parse(typeof(Localization.Languages), saveLanguage );
		else
			CurrentLanguage = DeviceLanguage;

		// A saved language other than English or the device language is replaced by the device
		// language unless DevelopingMode is set. For example, a Japanese device with "ru" saved
		// ends up with jp.
		if(CurrentLanguage != DeviceLanguage && CurrentLanguage != Languages.en && !GameController.DevelopingMode)
			CurrentLanguage = DeviceLanguage;

		Load(CurrentLanguage);
	}

	public static void Load(Languages language)
	{
		CurrentLanguage = language;

		TextAsset XMLAssets = Resources.Load<TextAsset>("Localization");
		// The document's first node is taken as the root. Each child entry has a "key" attribute
		// and one child element per language, named like the enum members. A missing language
		// element, or a key repeated in Dictionary.Add, throws here.
		XElement xElement = (XElement)XDocument.Parse(XMLAssets.text).FirstNode;
		Resources.UnloadAsset(XMLAssets);
		dict.Clear();
		string languageString = language.ToString();

		foreach (XElement wordElement in xElement.Elements())
		{
			dict.Add(wordElement.Attribute("key").Value, wordElement.Element(languageString).Value);
		}
	}

	public static string Get(string key, GameObject sender)
	{
		// Returns the text for a key, logging when that text is empty, or returns null when the
		// key is absent. An empty key returns null without a log. sender is used only in the log
		// messages.
		if(dict.ContainsKey(key))
		{
			if(dict[key] == string.Empty)
			{
				Debug.Log("Key \"" + key + "\" is empty. Sender: " + sender.ToString());
			}
			return dict[key];
		}

		if(key != string.Empty)
		{
			Debug.Log("Key \"" + key + "\" not found. Sender: " + sender.ToString());
		}
		return null;
	}

#endregion
}
