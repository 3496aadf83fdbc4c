/*
 * Holds one downloadable level pack, made of a name, an app ID and a list of level names, which is
 * read from and written back to a line-based XML format through VerySimpleXml.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class DLCLevelPack
{
	public const string rootNode = "DLCLevelPack";
	private const string nameNode = "Name";
	private const string appIDNode = "AppID";
	private const string levelNode = "Level";

	public string name;
	public int appID;
	public List<string> levels = new List<string>();

	public DLCLevelPack (TextReader reader)
	{
		string entireLine = string.Empty;
		
		// Lines are scanned until one holds the closing root node; the stream must contain it,
		// since ReadLine returns null at the end.
		while (!(entireLine = reader.ReadLine()).Contains(VerySimpleXml.EndNode(rootNode)))
		{
			//Name
			if (entireLine.Contains(VerySimpleXml.StartNode(nameNode)))
			{
				// Literal \n sequences in the stored name become real newlines; WriteToXml escapes
				// them back.
				name = VerySimpleXml.NodeValue(entireLine, nameNode).Replace("\\n","\n");
			}

			//App ID
			if (entireLine.Contains(VerySimpleXml.StartNode(appIDNode)))
			{
				// int.Parse throws on a non-numeric value.
				appID = int.Parse(VerySimpleXml.NodeValue(entireLine, appIDNode));
			}
			
			//Level
			if (entireLine.Contains(VerySimpleXml.StartNode(levelNode)))
			{
				if (levels == null) levels = new List<string>();
				string newLevel = VerySimpleXml.NodeValue(entireLine, levelNode);
					
				// Duplicate level names are logged and skipped, keeping the list unique.
				if (levels.Contains(newLevel))
				{
					Debug.Log("Level " + newLevel + " is already contained in the level list of DLCLevelPack " + name);
				}
				else
				{
					levels.Add(newLevel);	
				}
			}
		}
	}
	
	public void WriteToXml (TextWriter writer)
	{
		writer.WriteLine(VerySimpleXml.StartNode(rootNode));
		writer.WriteLine(VerySimpleXml.StartNode(nameNode, 1) + name.Replace("\n","\\n") + VerySimpleXml.EndNode(nameNode));
		writer.WriteLine(VerySimpleXml.StartNode(appIDNode, 1) + appID.ToString() + VerySimpleXml.EndNode(appIDNode));

		foreach (string levelName in levels)
		{
			writer.WriteLine(VerySimpleXml.StartNode(levelNode, 1) + levelName + VerySimpleXml.EndNode(levelNode));
		}
		writer.WriteLine(VerySimpleXml.EndNode(rootNode) + "\n");
	}
}
