/*
 * Writes a Korean text table to disk and builds the scene objects that TextManager reads through,
 * then checks key lookups. Private serialized fields are set by reflection. Dispose resets the
 * TextManager singleton and the player loop so the next test reads the table afresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Telreto.FxR;
using Telreto.FxR.Locale;
using UnityEngine;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>The text table of the current locale, read through the scene's ResourceManager and LocalizationManager.</summary>
	public class TextManagerTests : IDisposable
	{
		/// <summary>
		/// texts.json nests Ok under Common and holds Title as a plain string, the two shapes the
		/// lookup test needs.
		/// </summary>
		public TextManagerTests()
		{
			PlayerLoop.Reset();
			string folder = Path.Combine(Resources.Root, "Texts", "ko");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "texts.json"), "{\"Common\":{\"Ok\":\"확인\"},\"Title\":\"텔레토\"}");

			// The scene's managers, found by name; LocalizationManager with the values the scene gives it.
			new GameObject("ResourceManager").AddComponent<ResourceManager>();
			LocalizationManager localization = new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
			Serialized(localization, "configFile", new TextAsset("{\"locale\":\"ko_KR\"}"));
			// The locale entry maps ko_KR to "ko", the folder name the texts were written under.
			Serialized(localization, "localeTextPath", Locale(LocaleType.ko_KR, "ko"));
		}

		public void Dispose()
		{
			TextManager.Instance.Reset();
			PlayerLoop.Reset();
		}

		static void Serialized(object target, string field, object value)
		{
			// GetField returns null for a missing or renamed field, so a mismatch fails here with
			// a NullReferenceException.
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}

		static LocaleString Locale(LocaleType localeType, string text)
		{
			// StringValue is a private nested type, so both it and the List of it are created by
			// reflection.
			Type valueType = typeof(LocaleString).GetNestedType("StringValue", BindingFlags.NonPublic);
			object value = Activator.CreateInstance(valueType, true);
			Serialized(value, "localeType", localeType);
			Serialized(value, "text", text);
			IList values = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(valueType));
			values.Add(value);
			LocaleString localeString = new LocaleString();
			Serialized(localeString, "localeValue", values);
			return localeString;
		}

		[Fact]
		public void FollowsDottedKeysAndGivesTheKeyBackWhereNoTextIs()
		{
			TextManager texts = TextManager.Instance;

			Assert.Equal("확인", texts["Common.Ok"]);
			Assert.Equal("Common.Cancel", texts["Common.Cancel"]);
			// "Common" names an object rather than text, so the key comes back. "Title.Sub" steps
			// below a plain string and also gives back its key.
			Assert.Equal("Common", texts["Common"]);
			Assert.Equal("Title.Sub", texts["Title.Sub"]);
		}
	}
}
