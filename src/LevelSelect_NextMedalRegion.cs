using UnityEngine;
using System.Collections;

// The level-select panel beside the trophy case. It tells what the selected level's next medal asks
// for, or, after a click on a medal socket ("medal:N"), what that medal asks for and whether it is
// earned (with the trophy case's selector ring on the socket). After a run it shows the
// "... Earned!" text of each new medal, and for the player's own levels it shows the level style.
// medalRenderer is the medal icon of the panel (the renderer of LevelSelect.nextMedalT).
public class LevelSelect_NextMedalRegion : MonoBehaviour
{
	// The medal whose details are shown, in LevelObject's medal order after NextMedal; NextMedal when
	// no medal was picked (next medal, level style, earned text or hidden).
	public enum ShownMedal
	{
		NextMedal,
		Bronze,
		Silver,
		Gold,
		Visa,
		SmugglersRun
	}
	
	public TextMesh titleText;
	public TextMesh infoText;
	public Renderer medalRenderer;
	
	[HideInInspector]
	public ShownMedal shownMedal = ShownMedal.NextMedal;
	
	static readonly string[] medalNames = { "Bronze Medal", "Silver Medal", "Gold Medal", "Visa Card", "Smuggler's Run", "Tutorial Medal" };
	
	// Counts every change of the panel, so that a delayed text gives way to what was shown after it.
	int shownCount = 0;
	
	public void Hide()
	{
		shownCount++;
		shownMedal = ShownMedal.NextMedal;
		titleText.renderer.enabled = false;
		infoText.renderer.enabled = false;
		medalRenderer.enabled = false;
		HideMedalSelector();
	}
	
	public void HandleNextMedal(string levelName)
	{
		LevelObject level = LevelSelect.Singleton.SelectedLevelObject;
		if (level == null || levelName == "Only In Full Version!")
		{
			Hide();
			return;
		}
		
		if (levelName == "Tutorial")
		{
			bool completed = PlayerPrefs.GetInt("tutorialCompleted", 0) == 1;
			Show(MedalName(LevelObject.tutorialIdx), completed ? "Earned!" : "Finish the tutorial\nto earn it.", LevelSelect_TrophyCase.singleton.tutorialMedalRenderer.sharedMaterial);
		}
		else if (level.NextMedalIdx < 0)
		{
			Show("All Medals Earned!", "Can you beat\nyour best time?", LevelSelect.Singleton.earnedMedalMaterials[LevelObject.smugglerIdx]);
		}
		else
		{
			Show("Next: " + MedalName(level.NextMedalIdx), Requirement(level, level.NextMedalIdx), LevelSelect.Singleton.earnedMedalMaterials[level.NextMedalIdx]);
		}
		shownMedal = ShownMedal.NextMedal;
		HideMedalSelector();
	}
	
	// medalIdx in LevelObject's order (bronze, silver, gold, visa, smuggler's run).
	public void ShowMedalData(int medalIdx, LevelScore score, LevelObject level)
	{
		if (medalIdx < LevelObject.bronzeIdx || medalIdx > LevelObject.smugglerIdx)
		{
			return;
		}
		
		bool earned;
		if (medalIdx <= LevelObject.goldIdx)
		{
			earned = score.medalsCompleted > medalIdx;
		}
		else if (medalIdx == LevelObject.visaIdx)
		{
			earned = score.visaCardAchieved == 1;
		}
		else
		{
			earned = score.smugglersRunAchieved == 1;
		}
		
		Material[] materials = earned ? LevelSelect.Singleton.earnedMedalMaterials : LevelSelect.Singleton.unearnedMedalMaterials;
		Show(MedalName(medalIdx) + (earned ? " Earned!" : string.Empty), Requirement(level, medalIdx), materials[medalIdx]);
		shownMedal = (ShownMedal)(medalIdx + 1);
		LevelSelect_TrophyCase.singleton.ShowMedalSelector(shownMedal);
	}
	
	// The player's own levels have no medals yet; the panel names the level style instead.
	public void ShowCustomLevelType(LevelObject.LevelTypes type)
	{
		string style = type.ToString();
		Show("Level Style", char.ToUpper(style[0]) + style.Substring(1), null);
		shownMedal = ShownMedal.NextMedal;
		HideMedalSelector();
	}
	
	// Shows text as the title after delay; when hideAfterwards it fades out after showTime over fadeTime.
	public IEnumerator DelayedShowMedalEarnedText(string text, float delay, bool hideAfterwards, float showTime, float fadeTime)
	{
		int count = shownCount;
		yield return new WaitForSeconds(delay);
		if (count != shownCount)
		{
			yield break;
		}
		
		Show(text, string.Empty, null);
		infoText.renderer.enabled = false;
		shownMedal = ShownMedal.NextMedal;
		count = shownCount;
		yield return new WaitForSeconds(showTime);
		if (!hideAfterwards)
		{
			yield break;
		}
		
		for (float t = 0f; t < fadeTime; t += Time.deltaTime)
		{
			if (count != shownCount)
			{
				yield break;
			}
			SetAlpha(titleText, 1f - t / fadeTime);
			yield return null;
		}
		if (count == shownCount)
		{
			titleText.renderer.enabled = false;
		}
	}
	
	public IEnumerator DelayedShowNextMedalText(float delay, string levelName)
	{
		int count = shownCount;
		yield return new WaitForSeconds(delay);
		if (count == shownCount)
		{
			HandleNextMedal(levelName);
		}
	}
	
	// A null medalMaterial hides the medal icon.
	void Show(string title, string info, Material medalMaterial)
	{
		shownCount++;
		titleText.text = title;
		infoText.text = info;
		titleText.renderer.enabled = true;
		infoText.renderer.enabled = true;
		SetAlpha(titleText, 1f);
		SetAlpha(infoText, 1f);
		medalRenderer.enabled = medalMaterial != null;
		if (medalMaterial != null)
		{
			medalRenderer.sharedMaterial = medalMaterial;
		}
	}
	
	// "Time: 01:30:00 or less" and "Babies: 5 or more"; the visa card only asks for babies.
	string Requirement(LevelObject level, int medalIdx)
	{
		LevelObject.Medal medal = level.Medals[medalIdx];
		string cargo = medal.cargo > 0 ? LevelSelect_BestRunRegion.CargoName + ": " + medal.cargo + " or more" : string.Empty;
		if (medalIdx == LevelObject.visaIdx)
		{
			return cargo;
		}
		return "Time: " + LevelSelect_BestRunRegion.FormatTime(medal.time * 100) + " or less" + (cargo != string.Empty ? "\n" + cargo : string.Empty);
	}
	
	// The names that LevelSelect uses for its "... Earned!" texts (they follow snuggle mode).
	string MedalName(int medalIdx)
	{
		string[] earnedTexts = LevelSelect.Singleton.earnedMedalText;
		if (earnedTexts != null && medalIdx < earnedTexts.Length)
		{
			return earnedTexts[medalIdx].Replace(" Earned!", string.Empty);
		}
		return medalNames[medalIdx];
	}
	
	static void SetAlpha(TextMesh textMesh, float alpha)
	{
		Color color = textMesh.renderer.material.color;
		color.a = alpha;
		textMesh.renderer.material.color = color;
	}
	
	static void HideMedalSelector()
	{
		if (LevelSelect_TrophyCase.singleton != null)
		{
			LevelSelect_TrophyCase.singleton.HideMedalSelector();
		}
	}
}
