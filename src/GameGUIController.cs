/*
 * The GUIController of a level. It is the shared GUI controller of the scene, as MenuGUIController
 * is in the menu. Its screens are "game" (the HUD while driving, first in the list), "pause" (the
 * pause menu: resume, restart, backtomenu, backtolevelselect) and "gameover" (the death menu);
 * showing a menu moves the GUI camera to that screen's anchor, hiding it moves back to "game".
 * The pause button is hidden while a menu or a tutorial bubble is up.
 */
using UnityEngine;

public class GameGUIController : GUIController
{
	public static GameGUIController singleton;
	
	public GameObject pauseButton;
	
	void Awake()
	{
		singleton = this;
		sharedInstance = this;
	}
	
	void Start()
	{
		Init();
	}
	
	public void ShowPauseMenu(bool show)
	{
		GoToScreen(show ? "pause" : "game");
		HidePauseButton(show);
	}
	
	public void ShowDeathMenu(bool show)
	{
		GoToScreen(show ? "gameover" : "game");
		HidePauseButton(show);
	}
	
	public void HidePauseButton(bool hide)
	{
		if (pauseButton != null)
		{
			pauseButton.SetActiveRecursively(!hide);
		}
	}
}
