/*
 * Sets up a match on Camera: BeginGame resets Menus' match state and hides every child of its
 * object, and the prefix methods copy the saved Selection or the opponent's parts.
 */
using UnityEngine;

public class Game : MonoBehaviour
{
	public UnityScript.Lang.Array MatchPrefixOpp;
	
	public virtual void BeginGame(int Mode) {
		Menus.GameMode = Mode;
		Menus.MatchAction = string.Empty;
		Menus.Menu.GameEnded = false;
		foreach (Transform Child in transform) Child.gameObject.SetActive(false);
	}
	
	public virtual void MatchPrefixGenerate() {
		Menus.Menu.MatchPrefix = Saver.Get("Selection");
	}
	
	public virtual void MatchPrefixOpponent(UnityScript.Lang.Array Parts) {
		MatchPrefixOpp = Parts;
	}
}
