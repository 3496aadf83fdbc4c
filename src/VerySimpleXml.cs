/*
 * Line-based helpers for the pseudo-XML files that hold one element per line, such as the DLC
 * level-pack list: "<Name>value</Name>".
 */
public static class VerySimpleXml
{
	public static string StartNode(string nodeName)
	{
		return "<" + nodeName + ">";
	}
	
	// The start tag preceded by one tab per indent level.
	public static string StartNode(string nodeName, int indentLevel)
	{
		return new string('\t', indentLevel) + StartNode(nodeName);
	}
	
	public static string EndNode(string nodeName)
	{
		return "</" + nodeName + ">";
	}
	
	// The text between the start and end tag of nodeName on this line, or an empty string if the
	// line does not hold that node.
	public static string NodeValue(string line, string nodeName)
	{
		string startNode = StartNode(nodeName);
		int start = line.IndexOf(startNode);
		if (start < 0)
		{
			return string.Empty;
		}
		start += startNode.Length;
		int end = line.IndexOf(EndNode(nodeName), start);
		if (end < 0)
		{
			end = line.Length;
		}
		return line.Substring(start, end - start);
	}
}
