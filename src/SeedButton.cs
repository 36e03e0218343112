/*
 * Slides its GUITexture in from the right and fades it up to 0.2 alpha as menu 0 opens. Once that
 * menu is fully open, it draws a centred text field of at most 25 characters that edits
 * MainScript's RandomSeed.
 */
using UnityEngine;

public class SeedButton : MonoBehaviour {

	float xSav = 0.02f;
	
	void Start () {
		xSav = transform.position.x;
	}
	
	void OnGUI () {
		if (MenuManager.Instance.MenuPercent(0) == 1.0f)
		{
			MainScript.Instance.RandomSeed = GUI.TextField(new Rect(Camera.main.pixelWidth / 2 - 75, Camera.main.pixelHeight * (1-transform.position.y) - 15, 150, 30), MainScript.Instance.RandomSeed, 25);
		}
	}
	
	void Update () {
		Vector3 v = transform.position;
		float x = 1 + (1 - v.y);
		v.x = x + xSav - x * MenuManager.Instance.MenuPercent(0);
		transform.position = v;
		guiTexture.color = new Color(0,0,0,0.2f * MenuManager.Instance.MenuPercent(0));
		guiTexture.enabled = guiTexture.color.a != 0;
	}
}
