using UnityEngine;

/// <summary>
/// Lobby tutorial state. TopUIManager.OpenPopupTutorialMenu runs the menu tutorial while _tutorial
/// is set; the windows it passes through place themselves for it.
/// </summary>
public class TutorialMenu : MonoBehaviour {
	// true while the menu tutorial runs
	public static bool _tutorial = false;

	// true once the animal-summon step is over (the detail card of the summoned animal closed)
	public static bool _endSummons = false;
}
