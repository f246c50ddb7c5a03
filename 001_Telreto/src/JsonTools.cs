/*
 * Pretty-prints a JSON string in one pass over its characters. Outside string literals it breaks
 * lines after openers and commas and before closers, indents with four spaces per depth, and puts
 * a space after each colon. Quote tracking counts the backslashes before a quote, so escaped
 * quotes leave the quoted state unchanged. The ForEach extension lets the formatter repeat the
 * indent append over an Enumerable.Range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Json tools.
/// </summary>
public class JsonTools
{
	/// <summary>
	/// Indentation string.
	/// </summary>
	const string INDENT_STRING = "    ";

	/// <summary>
	/// Formats the json.
	/// </summary>
	/// <returns>The json.</returns>
	/// <param name="str">String.</param>
	public static string FormatJson(string str)
	{
		var indent = 0;
		var quoted = false;
		var sb = new StringBuilder();
		
		for (var i = 0; i < str.Length; i++)
		{
			var ch = str[i];
			
			switch (ch)
			{
				case '{':
		        case '[':
		            sb.Append(ch);
		            if (!quoted)
		            {
		                sb.AppendLine();
		                // The indent grows before it is used, so an opener at depth 1 puts its
		                // contents at two indents.
		                Enumerable.Range(0, ++indent).ForEach(item => sb.Append(INDENT_STRING));
		            }
		            break;
		        case '}':
		        case ']':
		            if (!quoted)
		            {
		                sb.AppendLine();
		                // The decrement comes first, so the closer lines up with its opener's
		                // indentation.
		                Enumerable.Range(0, --indent).ForEach(item => sb.Append(INDENT_STRING));
		            }
		            sb.Append(ch);
		            break;
		        case '"':
		            sb.Append(ch);
		            bool escaped = false;
		            var index = i;
		            // This counts the backslashes right before the quote. With one backslash the
		            // quote is escaped. With two they cancel out, and the quote toggles the quoted
		            // state.
		            while (index > 0 && str[--index] == '\\')
		                escaped = !escaped;
		            if (!escaped)
		                quoted = !quoted;
		            break;
		        case ',':
		            sb.Append(ch);
		            if (!quoted)
		            {
		                sb.AppendLine();
		                Enumerable.Range(0, indent).ForEach(item => sb.Append(INDENT_STRING));
		            }
		            break;
		        case ':':
		            sb.Append(ch);
		            if (!quoted)
		                sb.Append(" ");
		            break;
		        default:
		            sb.Append(ch);
		            break;
			}
		}
		
		return sb.ToString();
	}
}

/// <summary>
/// Extensions.
/// </summary>
static class Extensions
{
	/// <summary>
	/// For each!
	/// </summary>
	/// <param name="ie">Ie.</param>
	/// <param name="action">Action.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static void ForEach<T>(this IEnumerable<T> ie, Action<T> action)
	{
		foreach (var i in ie)
		{
			action(i);
		}
	}
}
