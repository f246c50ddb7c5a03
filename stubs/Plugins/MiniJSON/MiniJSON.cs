// Stand-in for the MiniJSON plug-in (a small JSON reader and writer): a real JSON parser and writer.
// Objects decode to Hashtable (listing its entries in the text's order), arrays to ArrayList, every number
// to double (the callers unbox decoded numbers as double), strings to string, true/false to bool and null to null.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;

public static class MiniJSON
{
	/// <summary>
	/// Returns the Hashtable, ArrayList, string, double, bool or null the text holds, or null when
	/// the text is not valid JSON.
	/// </summary>
	public static object jsonDecode(string json)
	{
		if (json == null)
		{
			return null;
		}
		int index = 0;
		bool success = true;
		object value = ParseValue(json, ref index, ref success);
		SkipWhitespace(json, ref index);
		if (!success || index != json.Length)
		{
			return null;
		}
		return value;
	}

	/// <summary>
	/// Writes dictionaries as objects, lists as arrays, strings with escapes, numbers, bools and
	/// null; any other value is written as the string of its ToString().
	/// </summary>
	public static string jsonEncode(object json)
	{
		StringBuilder builder = new StringBuilder();
		WriteValue(json, builder);
		return builder.ToString();
	}

	static void SkipWhitespace(string json, ref int index)
	{
		while (index < json.Length && (char.IsWhiteSpace(json[index]) || json[index] == '\uFEFF'))
		{
			index++;
		}
	}

	static object ParseValue(string json, ref int index, ref bool success)
	{
		SkipWhitespace(json, ref index);
		if (index >= json.Length)
		{
			success = false;
			return null;
		}
		char c = json[index];
		if (c == '{')
		{
			return ParseObject(json, ref index, ref success);
		}
		if (c == '[')
		{
			return ParseArray(json, ref index, ref success);
		}
		if (c == '"')
		{
			return ParseString(json, ref index, ref success);
		}
		if (c == '-' || (c >= '0' && c <= '9'))
		{
			return ParseNumber(json, ref index, ref success);
		}
		if (string.CompareOrdinal(json, index, "true", 0, 4) == 0)
		{
			index += 4;
			return true;
		}
		if (string.CompareOrdinal(json, index, "false", 0, 5) == 0)
		{
			index += 5;
			return false;
		}
		if (string.CompareOrdinal(json, index, "null", 0, 4) == 0)
		{
			index += 4;
			return null;
		}
		success = false;
		return null;
	}

	static Hashtable ParseObject(string json, ref int index, ref bool success)
	{
		Hashtable table = new JsonObject();
		index++;
		SkipWhitespace(json, ref index);
		if (index < json.Length && json[index] == '}')
		{
			index++;
			return table;
		}
		while (success)
		{
			SkipWhitespace(json, ref index);
			if (index >= json.Length || json[index] != '"')
			{
				success = false;
				return null;
			}
			string key = ParseString(json, ref index, ref success);
			SkipWhitespace(json, ref index);
			if (!success || index >= json.Length || json[index] != ':')
			{
				success = false;
				return null;
			}
			index++;
			object value = ParseValue(json, ref index, ref success);
			if (!success)
			{
				return null;
			}
			table[key] = value;
			SkipWhitespace(json, ref index);
			if (index < json.Length && json[index] == ',')
			{
				index++;
			}
			else if (index < json.Length && json[index] == '}')
			{
				index++;
				return table;
			}
			else
			{
				success = false;
			}
		}
		return null;
	}

	static ArrayList ParseArray(string json, ref int index, ref bool success)
	{
		ArrayList list = new ArrayList();
		index++;
		SkipWhitespace(json, ref index);
		if (index < json.Length && json[index] == ']')
		{
			index++;
			return list;
		}
		while (success)
		{
			object value = ParseValue(json, ref index, ref success);
			if (!success)
			{
				return null;
			}
			list.Add(value);
			SkipWhitespace(json, ref index);
			if (index < json.Length && json[index] == ',')
			{
				index++;
			}
			else if (index < json.Length && json[index] == ']')
			{
				index++;
				return list;
			}
			else
			{
				success = false;
			}
		}
		return null;
	}

	static string ParseString(string json, ref int index, ref bool success)
	{
		StringBuilder builder = new StringBuilder();
		index++;
		while (index < json.Length)
		{
			char c = json[index++];
			if (c == '"')
			{
				return builder.ToString();
			}
			if (c != '\\')
			{
				builder.Append(c);
				continue;
			}
			if (index >= json.Length)
			{
				break;
			}
			c = json[index++];
			switch (c)
			{
			case '"':
			case '\\':
			case '/':
				builder.Append(c);
				break;
			case 'b':
				builder.Append('\b');
				break;
			case 'f':
				builder.Append('\f');
				break;
			case 'n':
				builder.Append('\n');
				break;
			case 'r':
				builder.Append('\r');
				break;
			case 't':
				builder.Append('\t');
				break;
			case 'u':
				int code;
				if (index + 4 > json.Length
				    || !int.TryParse(json.Substring(index, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
				{
					success = false;
					return null;
				}
				builder.Append((char)code);
				index += 4;
				break;
			default:
				success = false;
				return null;
			}
		}
		success = false;
		return null;
	}

	static object ParseNumber(string json, ref int index, ref bool success)
	{
		int start = index;
		while (index < json.Length && "0123456789+-.eE".IndexOf(json[index]) >= 0)
		{
			index++;
		}
		double number;
		if (!double.TryParse(json.Substring(start, index - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
		{
			success = false;
			return null;
		}
		return number;
	}

	static void WriteValue(object value, StringBuilder builder)
	{
		if (value == null)
		{
			builder.Append("null");
		}
		else if (value is string || value is char || value is Enum)
		{
			WriteString(value.ToString(), builder);
		}
		else if (value is bool)
		{
			builder.Append((bool)value ? "true" : "false");
		}
		else if (value is IDictionary)
		{
			bool first = true;
			builder.Append('{');
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				if (!first)
				{
					builder.Append(',');
				}
				WriteString(entry.Key.ToString(), builder);
				builder.Append(':');
				WriteValue(entry.Value, builder);
				first = false;
			}
			builder.Append('}');
		}
		else if (value is IList)
		{
			bool first = true;
			builder.Append('[');
			foreach (object item in (IList)value)
			{
				if (!first)
				{
					builder.Append(',');
				}
				WriteValue(item, builder);
				first = false;
			}
			builder.Append(']');
		}
		else if (value is float)
		{
			builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value is double)
		{
			builder.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value is IConvertible && ((IConvertible)value).GetTypeCode() >= TypeCode.SByte && ((IConvertible)value).GetTypeCode() <= TypeCode.Decimal)
		{
			builder.Append(((IConvertible)value).ToString(CultureInfo.InvariantCulture));
		}
		else
		{
			WriteString(value.ToString(), builder);
		}
	}

	static void WriteString(string text, StringBuilder builder)
	{
		builder.Append('"');
		foreach (char c in text)
		{
			switch (c)
			{
			case '"':
				builder.Append("\\\"");
				break;
			case '\\':
				builder.Append("\\\\");
				break;
			case '\b':
				builder.Append("\\b");
				break;
			case '\f':
				builder.Append("\\f");
				break;
			case '\n':
				builder.Append("\\n");
				break;
			case '\r':
				builder.Append("\\r");
				break;
			case '\t':
				builder.Append("\\t");
				break;
			default:
				if (c < ' ' || c > '~')
				{
					builder.Append("\\u").Append(((int)c).ToString("x4"));
				}
				else
				{
					builder.Append(c);
				}
				break;
			}
		}
		builder.Append('"');
	}
}

/// <summary>
/// A decoded object: a Hashtable that lists its entries in the text's order, not in an order that changes
/// with each start (.NET's string hashes do); the game fills drop-downs from text tables and takes an
/// entry's place for its key.
/// </summary>
sealed class JsonObject : Hashtable, IEnumerable
{
	readonly OrderedDictionary entries = new OrderedDictionary();

	public override object this[object key]
	{
		get { return base[key]; }
		set { base[key] = value; entries[key] = value; }
	}

	public override ICollection Keys { get { return entries.Keys; } }

	public override ICollection Values { get { return entries.Values; } }

	public override void Add(object key, object value) { base.Add(key, value); entries.Add(key, value); }

	public override void Remove(object key) { base.Remove(key); entries.Remove(key); }

	public override void Clear() { base.Clear(); entries.Clear(); }

	public override IDictionaryEnumerator GetEnumerator() { return entries.GetEnumerator(); }

	IEnumerator IEnumerable.GetEnumerator() { return entries.GetEnumerator(); }
}
