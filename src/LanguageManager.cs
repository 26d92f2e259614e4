using System;
using System.Collections.Generic;
using Newtonsoft.Json;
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
	/// Chooses the language at the start of the startup steps (issue C).
	/// </summary>
	public void InitLocalization()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Fetches the latest texts from the backend, or keeps the shipped ones (issue C: downloads).
	/// </summary>
	public void LoadRemoteLanguageSource(Action<bool> onComplete, bool useLocal)
	{
		throw new NotImplementedException();
	}

	private void LoadLanguage(string language)
	{
		TextAsset file = Resources.Load<TextAsset>(LanguagesPath + language);
		if (file == null)
		{
			file = Resources.Load<TextAsset>(LanguagesPath + FallbackLanguage);
		}
		_texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(file.text);
	}
}
