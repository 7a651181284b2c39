// Stands in for the studio framework's localization (locale files in Resources/Locales).
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

namespace PPTech
{
	public class LoadLocalesEventArgs : EventArgs
	{
		// language -> locale file; handlers remove the languages they do not want
		public Dictionary<SystemLanguage, string> locales = new Dictionary<SystemLanguage, string>();
	}

	public static class Localization
	{
		private static SystemLanguage _currentLocale = SystemLanguage.English;
		private static Dictionary<SystemLanguage, string> _locales = new Dictionary<SystemLanguage, string>();
		private static Dictionary<string, string> _messages = new Dictionary<string, string>();

		public static event EventHandler<LoadLocalesEventArgs> LoadLanguages;

		// The languages kept by the last Load.
		public static List<SystemLanguage> languages
		{
			get { return new List<SystemLanguage>(_locales.Keys); }
		}

		public static SystemLanguage currentLocale
		{
			get { return _currentLocale; }
			set
			{
				_currentLocale = value;
				if (_locales.ContainsKey(value))
				{
					ReadMessages(value);
				}
			}
		}

		public static void Load()
		{
			var args = new LoadLocalesEventArgs();
			var folder = Path.Combine(Resources.root, "Locales");
			if (Directory.Exists(folder))
			{
				var files = Directory.GetFiles(folder, "*.json");
				Array.Sort(files, StringComparer.Ordinal);
				foreach (var file in files)
				{
					SystemLanguage language;
					if (Enum.TryParse(Path.GetFileNameWithoutExtension(file), out language))
					{
						args.locales[language] = file;
					}
				}
			}
			if (LoadLanguages != null)
			{
				LoadLanguages(null, args);
			}

			_locales = args.locales;
			_messages = new Dictionary<string, string>();
			if (!_locales.ContainsKey(_currentLocale))
			{
				if (_locales.ContainsKey(SystemLanguage.English))
				{
					_currentLocale = SystemLanguage.English;
				}
				else
				{
					foreach (var language in _locales.Keys)
					{
						_currentLocale = language;
						break;
					}
				}
			}
			currentLocale = _currentLocale;
		}

		// Stand-in only: forgets handlers, locales and messages (tests share this static state).
		public static void Reset()
		{
			LoadLanguages = null;
			_currentLocale = SystemLanguage.English;
			_locales = new Dictionary<SystemLanguage, string>();
			_messages = new Dictionary<string, string>();
		}

		private static void ReadMessages(SystemLanguage language)
		{
			_messages = new Dictionary<string, string>();
			foreach (var pair in (JObject)JValue.Parse(File.ReadAllText(_locales[language])))
			{
				_messages[pair.Key] = (string)pair.Value;
			}
		}

		public static string GetMessage(string key)
		{
			string text;
			return key != null && _messages.TryGetValue(key, out text) ? text : key;
		}
	}
}
