/*
 * Turns a LevelObject into indented XML and stores it either in a file or in PlayerPrefs.
 * LevelToString builds the whole document: a root element carrying the level's attributes, a
 * scoreparams block of medal and bonus thresholds, then one optional section per list (babies,
 * ground tiles, ceiling tiles, decorations, obstacles, specials). Both save methods go through
 * LevelToString. Every position, rotation and scale passes through SerializeVector, and every
 * object type name passes through CleanName.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Text;
using System.Globalization;

public class LevelSerializer : MonoBehaviour {
	
	//Convert a level object into a string
	public static string LevelToString (LevelObject level) {
		// A null level yields an empty string instead of XML.
		if (level == null) {
			Debug.Log("Given level is null, can't save.");
			return string.Empty;
		}
		// The writer fills this in-memory stream, which is later rewound and read back as the
		// result string.
		MemoryStream stream = new MemoryStream();
		XmlTextWriter xmlWriter = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
		
		xmlWriter.Formatting = Formatting.Indented;
		xmlWriter.WriteStartDocument();
		xmlWriter.WriteStartElement("level");
		xmlWriter.WriteAttributeString("name",level.Name);
		xmlWriter.WriteAttributeString("description",level.ShortDescription);
		xmlWriter.WriteAttributeString("contestwinner",level.ContestWinner);
		xmlWriter.WriteAttributeString("author",level.Author);
		xmlWriter.WriteAttributeString("type",level.LevelType.ToString());
		// The file version is the fixed value 0.1 for every level written here.
		xmlWriter.WriteAttributeString("fileversion","0.1");
		
		xmlWriter.WriteAttributeString("leaderboard",level.LeaderboardName);
			
		// Save pi's medals and smuggler's run
		xmlWriter.WriteStartElement("scoreparams");
		
		xmlWriter.WriteStartElement("bronze");
		xmlWriter.WriteAttributeString("time", level.BronzeTime.ToString());
		xmlWriter.WriteAttributeString("cargo", level.BronzeCargo.ToString());
		xmlWriter.WriteEndElement();
		
		xmlWriter.WriteStartElement("silver");
		xmlWriter.WriteAttributeString("time", level.SilverTime.ToString());
		xmlWriter.WriteAttributeString("cargo", level.SilverCargo.ToString());
		xmlWriter.WriteEndElement();
		
		xmlWriter.WriteStartElement("gold");
		xmlWriter.WriteAttributeString("time", level.GoldTime.ToString());
		xmlWriter.WriteAttributeString("cargo", level.GoldCargo.ToString());
		xmlWriter.WriteEndElement();
		
		xmlWriter.WriteStartElement("visa");
		xmlWriter.WriteAttributeString("cargo", level.VisaCargo.ToString());
		xmlWriter.WriteEndElement();
		
		xmlWriter.WriteStartElement("smuggler");
		xmlWriter.WriteAttributeString("time", level.SmugglerTime.ToString());
		xmlWriter.WriteAttributeString("cargo", level.SmugglerCargo.ToString());
		xmlWriter.WriteEndElement();
		
		xmlWriter.WriteEndElement();
		
		// Save babies
		if (level.Babies != null)
		{
			// A list section is skipped entirely when its list is null, while an empty list still
			// produces an empty element.
			xmlWriter.WriteStartElement("babies");
			for (int i = 0; i < level.Babies.Count; i++)
			{
				xmlWriter.WriteStartElement("baby");
				xmlWriter.WriteAttributeString("pos",SerializeVector(level.Babies[i]));
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}
		
		//Save tile list
		if (level.GroundTiles != null)
		{
			xmlWriter.WriteStartElement("tiles");
			foreach(TileInfo tile in level.GroundTiles)
			{
				string pos = SerializeVector(tile.pos);
				string zScale = tile.zScale.ToString(CultureInfo.InvariantCulture);
				
				xmlWriter.WriteStartElement("tile");
				xmlWriter.WriteAttributeString("type",CleanName(tile.type));
				xmlWriter.WriteAttributeString("pos",pos);
				xmlWriter.WriteAttributeString("zscale",zScale);
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}
		
		//Save ceiling tile list
		if (level.LevelType == LevelObject.LevelTypes.underground && level.CeilingTiles != null)
		{
			// Ceiling tiles are written only for underground levels; for other level types any
			// ceiling list is left out of the XML.
			xmlWriter.WriteStartElement("ceilingTiles");
			foreach(TileInfo tile in level.CeilingTiles)
			{
				string pos = SerializeVector(tile.pos);
				string zScale = tile.zScale.ToString(CultureInfo.InvariantCulture);
				
				xmlWriter.WriteStartElement("tile");
				xmlWriter.WriteAttributeString("type",CleanName(tile.type));
				xmlWriter.WriteAttributeString("pos",pos);
				xmlWriter.WriteAttributeString("zscale",zScale);
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}
		
		//Decorations
		if (level.Decorations != null)
		{
			xmlWriter.WriteStartElement("decorations");
			foreach(ObstacleDecoInfo deco in level.Decorations)
			{
				string pos = SerializeVector(deco.pos);
				string rot = SerializeVector(deco.rot);
				string scale = SerializeVector(deco.scale);
				
				xmlWriter.WriteStartElement("decoration");
				xmlWriter.WriteAttributeString("type",CleanName(deco.type));
				xmlWriter.WriteAttributeString("pos",pos);
				xmlWriter.WriteAttributeString("rot",rot);
				xmlWriter.WriteAttributeString("scale",scale);
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}
		
		//Obstacles
		if (level.Obstacles != null)
		{
			xmlWriter.WriteStartElement("obstacles");
			foreach(ObstacleDecoInfo obs in level.Obstacles)
			{
				string pos = SerializeVector(obs.pos);
				string rot = SerializeVector(obs.rot);
				string scale = SerializeVector(obs.scale);
				
				xmlWriter.WriteStartElement("obstacle");
				xmlWriter.WriteAttributeString("type",CleanName(obs.type));
				xmlWriter.WriteAttributeString("pos",pos);
				xmlWriter.WriteAttributeString("rot",rot);
				xmlWriter.WriteAttributeString("scale",scale);
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}
		
		//Specials
		if (level.Specials != null)
		{
			xmlWriter.WriteStartElement("specials");
			foreach(SpecialInfo spec in level.Specials)
			{
				string pos = SerializeVector(spec.pos);
				
				xmlWriter.WriteStartElement("special");
				xmlWriter.WriteAttributeString("type",CleanName(spec.type));
				xmlWriter.WriteAttributeString("pos",pos);
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();
		}
		
		//End of document
		xmlWriter.WriteEndElement();

		xmlWriter.WriteEndDocument();
		// Flush pushes buffered output into the stream before the rewind. The rewind is needed
		// because writing leaves the position at the end, where ReadToEnd would return nothing.
		xmlWriter.Flush();
		
		stream.Seek(0, SeekOrigin.Begin);
		
		StreamReader reader = new StreamReader(stream);
		string result = reader.ReadToEnd();
		
		// Closing the writer after reading also closes the underlying memory stream.
		xmlWriter.Close();
		
		return result;
	}
	
	/// <summary>
	/// FileMode.Create creates the file at filePath, or truncates an existing one, before the XML
	/// is written.
	/// </summary>
	public static void SaveLevelToFile (LevelObject level, string filePath) {
		
		FileStream fileStream = new FileStream(filePath, FileMode.Create);
		
		string result = LevelToString(level);
		
		//Remove first string which has version info and public information
		string line = null;
		string versionString = "<?xml";
		
		using (StringReader reader = new StringReader (result))
		using (StreamWriter writer = new StreamWriter (fileStream))
		{
			// Every line containing "<?xml" is dropped, not only the first. The remaining lines
			// are copied unchanged, each ended by WriteLine.
			while ((line = reader.ReadLine ()) != null) {
				if (line.Contains (versionString))
					continue;
				writer.WriteLine (line);
			}
		}
		
		fileStream.Close();
	}
	
	public static void SaveLevelToPlayerPref(LevelObject level)
	{
		string result = LevelToString(level);
		
		// The key is "_custom" plus the level name, so two levels with the same name share one key
		// and the later save replaces the earlier one.
		PlayerPrefs.SetString("_custom" + level.Name, result);
	}
	
	public static string CleanName(string _name)
	{
		// Removes every "(Clone)" suffix that Unity's Instantiate adds to copied objects, e.g.
		// "Rock(Clone)" becomes "Rock".
		if (_name.Contains("(Clone)"))
		{
			return _name.Replace("(Clone)", string.Empty);
		}
		return _name;
	}
	
	public static string SerializeVector(Vector3 pos)
	{
		StringBuilder sb = new StringBuilder();
		
		// Each component gets three decimals and commas separate them: (1.23456, 2, -0.5) gives
		// "1.235,2.000,-0.500".
		sb.Append(pos.x.ToString("F3", CultureInfo.InvariantCulture));
		sb.Append(',');
		sb.Append(pos.y.ToString("F3", CultureInfo.InvariantCulture));
		sb.Append(',');
		sb.Append(pos.z.ToString("F3", CultureInfo.InvariantCulture));
		
		return sb.ToString();
	}
	
	public static string SerializeVector(Vector2 pos)
	{
		StringBuilder sb = new StringBuilder();
		
		// This overload writes only x and y in the same format, e.g. "4.000,0.250".
		sb.Append(pos.x.ToString("F3", CultureInfo.InvariantCulture));
		sb.Append(',');
		sb.Append(pos.y.ToString("F3", CultureInfo.InvariantCulture));
		
		return sb.ToString();
	}
}
