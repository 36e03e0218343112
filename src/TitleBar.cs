/*
 * Tints this object's GUITexture every frame from MenuManager menu percentages. Alpha is 0.45
 * times MenuPercent(-1), and the first nonzero of menus 5, 4, 3 and 2 picks the colour; otherwise
 * it stays white.
 */
using UnityEngine;

public class TitleBar : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
		
	}
	
	// Update is called once per frame
	void Update () {
		
		// Alpha
		float alpha = 0.45f*(MenuManager.Instance.MenuPercent(-1));
		
		guiTexture.color = new Color(1,1,1,alpha);
		
		// Green
		if(MenuManager.Instance.MenuPercent(5)>0) {
			guiTexture.color = new Color(0,1,0,alpha);
			
		// Yellow
		} else if(MenuManager.Instance.MenuPercent(4)>0) {
			guiTexture.color = new Color(1,1,MenuManager.Instance.MenuPercent(4),alpha);
			
		} else if(MenuManager.Instance.MenuPercent(3)>0) {
			// With MenuPercent(3) at 0.5 this gives (1, 0.625, 0.5): orange that eases toward
			// white as the value rises.
			guiTexture.color = new Color(1,0.25f+MenuManager.Instance.MenuPercent(3)*0.75f,MenuManager.Instance.MenuPercent(3),alpha);
			
		// Red
		} else if(MenuManager.Instance.MenuPercent(2)>0) {
			guiTexture.color = new Color(1,MenuManager.Instance.MenuPercent(2),MenuManager.Instance.MenuPercent(2),alpha);
			
		}
		
		
	}
}
