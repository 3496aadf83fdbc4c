/*
 * Keeps the player's own levels and the community levels played before (the saved levels) in the
 * data folder (Application.persistentDataPath), one file per list: MyLevels.xml and
 * SavedLevels.xml. A file holds its levels in order, each with its portal data (id, author id and
 * name, submission status, the player's rating) around its level XML, so that both lists come
 * back the same after a restart.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class LocalStorage
{
	public const string myLevelsFile = "MyLevels.xml";
	public const string savedLevelsFile = "SavedLevels.xml";
	
	private static LocalStorage singleton;
	public static LocalStorage Singleton
	{
		get
		{
			if (singleton == null)
			{
				singleton = new LocalStorage();
			}
			return singleton;
		}
	}
	
	string FilePath(string fileName)
	{
		return Path.Combine(Application.persistentDataPath, fileName);
	}
	
	// The levels stored in that file, in their order; none before the first save.
	public List<LevelObject> LoadLevels(string fileName)
	{
		List<LevelObject> levels = new List<LevelObject>();
		if (!File.Exists(FilePath(fileName)))
		{
			return levels;
		}
		
		XmlDocument doc = new XmlDocument();
		doc.Load(FilePath(fileName));
		foreach (XmlElement e in doc.DocumentElement.SelectNodes("storedlevel"))
		{
			LevelObject level = new LevelObject(e.InnerText);
			level.Id = e.GetAttribute("id");
			level.UserID = e.GetAttribute("userid");
			level.Username = e.GetAttribute("username");
			level.Status = (LevelObject.StatusType)Enum.Parse(typeof(LevelObject.StatusType), e.GetAttribute("status"));
			level.PlayerRating = int.Parse(e.GetAttribute("rating"));
			levels.Add(level);
		}
		return levels;
	}
	
	// Writes the whole list in its order, replacing what the file held.
	public void SaveLevels(string fileName, List<LevelObject> levels)
	{
		XmlDocument doc = new XmlDocument();
		XmlElement root = doc.CreateElement("storedlevels");
		doc.AppendChild(root);
		foreach (LevelObject level in levels)
		{
			XmlElement e = doc.CreateElement("storedlevel");
			e.SetAttribute("id", level.Id);
			e.SetAttribute("userid", level.UserID);
			e.SetAttribute("username", level.Username);
			e.SetAttribute("status", level.Status.ToString());
			e.SetAttribute("rating", level.PlayerRating.ToString());
			e.InnerText = level.Data;
			root.AppendChild(e);
		}
		doc.Save(FilePath(fileName));
	}
	
	// Removes the level with that id from one file.
	public void DeleteLevel(string fileName, string id)
	{
		List<LevelObject> levels = LoadLevels(fileName);
		if (levels.RemoveAll(level => level.Id == id) > 0)
		{
			SaveLevels(fileName, levels);
		}
	}
	
	// Removes every stored copy of the level with that id, own or saved.
	public void DeleteLevelFromLocalStorage(string id)
	{
		DeleteLevel(myLevelsFile, id);
		DeleteLevel(savedLevelsFile, id);
	}
}
