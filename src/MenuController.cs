/*
 * Base for menu controllers that hold a GUIController and handle named button actions.
 */
using UnityEngine;

public abstract class MenuController : MonoBehaviour {

    public GUIController guiCtrl;

    public abstract void DoButtonAction(string action);

} 
