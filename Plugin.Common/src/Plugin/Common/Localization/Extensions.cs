/*
 * Adds two helpers: Localize passes a plugin name and a text key to the shared Localizer instance,
 * and ForEach runs an action on every item right away.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Localizer = Plugin.Common.Localization.Localizer;

namespace Plugin.Common.Localization
{
	/// <summary>
	/// Convenience extension method.
	/// Simplifies code to Localize("string");
	/// Retains ability to change all at once when refactored.
	/// </summary>
	public static class Extensions
	{
		public static string Localize(this string plugin, string text)
		{
			return Localizer.Instance.GetText(plugin, text);
		}

		public static void ForEach<T>(this IEnumerable<T> values, Action<T> action)
		{
			// A null sequence throws NullReferenceException here.
			foreach (T value in values)
			{
				action(value);
			}
		}
	}
}
