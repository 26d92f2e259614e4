using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using EvtaTix.Utilities;
using UnityEngine;

/// <summary>
/// The game's texts in the device's language. Each language is a JSON object of key to text in
/// Resources/Languages, named after the language (English.json); a language without a file falls
/// back to English, and a key without a text shows as itself.
/// </summary>
public class LanguageManager : SingletonGameObject<LanguageManager>
{
	private const string LanguagesPath = "Languages/";
	private const string FallbackLanguage = "English";

	private const string LanguagesBundle = "languages";

	private string _language;
	private Dictionary<string, string> _texts;

	private void Awake()
	{
		LoadLanguage(Application.systemLanguage.ToString());
	}

	public string GetLocalizedText(string key)
	{
		string text;
		if (key != null && _texts.TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}

	/// <summary>
	/// Chooses the language at the start of the startup steps: the device's, with its shipped texts.
	/// </summary>
	public void InitLocalization()
	{
		LoadLanguage(Application.systemLanguage.ToString());
	}

	/// <summary>
	/// Fetches the latest texts from the backend's languages bundle, or keeps the shipped ones when
	/// only local assets are used. The result tells whether the texts were fetched.
	/// </summary>
	public void LoadRemoteLanguageSource(Action<bool> onComplete, bool useLocal)
	{
		if (useLocal)
		{
			onComplete.SafeInvoke(false);
			return;
		}

		AssetBundleCache.LoadLatestAssetBundle(LanguagesBundle, false, bundle =>
		{
			TextAsset file = bundle.LoadAsset<TextAsset>(_language) ?? bundle.LoadAsset<TextAsset>(FallbackLanguage);
			bundle.Unload(false);
			if (file == null)
			{
				DebugLog.LogError("No texts for " + _language + " in the languages bundle");
				onComplete.SafeInvoke(false);
				return;
			}
			_texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(file.text);
			onComplete.SafeInvoke(true);
		}, () =>
		{
			DebugLog.LogError("Could not load the languages bundle, keeping the shipped texts");
			onComplete.SafeInvoke(false);
		});
	}

	private void LoadLanguage(string language)
	{
		_language = language;
		TextAsset file = Resources.Load<TextAsset>(LanguagesPath + language);
		if (file == null)
		{
			file = Resources.Load<TextAsset>(LanguagesPath + FallbackLanguage);
		}
		_texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(file.text);
	}
}
