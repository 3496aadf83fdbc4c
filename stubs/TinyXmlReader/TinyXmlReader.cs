// Stand-in for TinyXmlReader (a small community XML pull reader): Read() steps from tag to tag
// through the text (skipping the declaration, comments and text between tags) and exposes the
// current tag's name and attributes.
using System.Collections.Generic;

/// <summary>
/// Each Read scans from pos to the next tag, then ParseTag replaces name and attributes, so they
/// describe only the latest tag; trimming slashes makes a closing tag report its opening tag's
/// name.
/// </summary>
public class TinyXmlReader
{
	readonly string xml;
	int pos;
	string name;
	readonly Dictionary<string, string> attributes = new Dictionary<string, string>();

	public TinyXmlReader(string xml)
	{
		this.xml = xml ?? string.Empty;
	}

	public bool Read()
	{
		while (true)
		{
			int start = xml.IndexOf('<', pos);
			if (start < 0)
				return false;
			if (string.CompareOrdinal(xml, start, "<!--", 0, 4) == 0)
			{
				int endComment = xml.IndexOf("-->", start, System.StringComparison.Ordinal);
				pos = endComment < 0 ? xml.Length : endComment + 3;
				continue;
			}
			int end = xml.IndexOf('>', start);
			if (end < 0)
				return false;
			pos = end + 1;
			if (xml[start + 1] == '?' || xml[start + 1] == '!')
				continue;
			ParseTag(xml.Substring(start + 1, end - start - 1));
			return true;
		}
	}

	public string GetElementName()
	{
		return name;
	}

	public bool HasAttribute(string attribute)
	{
		return attributes.ContainsKey(attribute);
	}

	public string GetValueForAttribute(string attribute)
	{
		string value;
		return attributes.TryGetValue(attribute, out value) ? value : null;
	}

	void ParseTag(string tag)
	{
		attributes.Clear();
		tag = tag.Trim().TrimStart('/').TrimEnd('/');
		int i = 0;
		while (i < tag.Length && !char.IsWhiteSpace(tag[i])) i++;
		name = tag.Substring(0, i);
		while (i < tag.Length)
		{
			int eq = tag.IndexOf('=', i);
			if (eq < 0) break;
			string key = tag.Substring(i, eq - i).Trim();
			int q = eq + 1;
			while (q < tag.Length && char.IsWhiteSpace(tag[q])) q++;
			if (q >= tag.Length) break;
			char quote = tag[q];
			int close = tag.IndexOf(quote, q + 1);
			if (close < 0) break;
			attributes[key] = Unescape(tag.Substring(q + 1, close - q - 1));
			i = close + 1;
		}
	}

	static string Unescape(string s)
	{
		return s.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
	}
}
