/*
 * Sets this object's GUIText every frame from MenuManager's menu percentages, fading its black
 * material with the active menu's percent. MenuType -1 shows a countdown or the game title, and
 * MenuType 3 welcomes the logged-in Parse user. Any other value takes the first active menu in a
 * fixed priority chain, showing login status, leaderboard countdown, best time or room info. The
 * text starts each frame hidden.
 */
using UnityEngine;
using Parse;

public class TitleText : MonoBehaviour {
	
	/// <summary>
	/// -1 and 3 pick the special branches; any other value uses the shared chain below, tested in
	/// order.
	/// </summary>
	public int MenuType = -1;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
		// Hidden first, so when no branch matches, or a branch only clears the text, nothing is
		// drawn this frame.
		this.guiText.enabled = false;
		
		if(MenuType == -1) {
			this.guiText.material.color = new Color(0,0,0,1*MenuManager.Instance.MenuPercent(-1));
			
			// Tested from the highest menu down, so when several are partly active the later step
			// wins: GO, then 1, 2, 3.
			if(MenuManager.Instance.MenuPercent(5)>0) {
				this.guiText.enabled = true;
				this.guiText.text = "GO";
			} else if(MenuManager.Instance.MenuPercent(4)>0) {
				this.guiText.enabled = true;
				this.guiText.text = "1";
			} else if(MenuManager.Instance.MenuPercent(3)>0) {
				this.guiText.enabled = true;
				this.guiText.text = "2";
			} else if(MenuManager.Instance.MenuPercent(2)>0) {
				this.guiText.enabled = true;
				this.guiText.text = "3";
			} else {
				this.guiText.enabled = true;
				// The title switches to the hero prompt once menu 16 is more than halfway in.
				if(MenuManager.Instance.MenuPercent(16)>0.5) {
					this.guiText.text = "CHOOSE YOUR HERO";
				} else {
					this.guiText.text = "SPEEDWAY HEROES";
				}
				
			}
		} else if(MenuType == 3) {
			if(MenuManager.Instance.IsLoggedIn()) {
				this.guiText.material.color = new Color(0,0,0,1*MenuManager.Instance.MenuPercent(-1));
				this.guiText.enabled = true;
				
				// Users with no stored plate number get the dealer-tags message instead.
				if(ParseUser.CurrentUser.ContainsKey("plate")) {
					this.guiText.text = "WELCOME "+ParseUser.CurrentUser.Username+", PLATE #"+ParseUser.CurrentUser.Get<int>("plate");
				} else {
					this.guiText.text = "WELCOME "+ParseUser.CurrentUser.Username+" YOU CURRENTLY STILL HAVE DEALER TAGS";
				}
			}
		} else if(MenuManager.Instance.MenuPercent(11)>0) {
			this.guiText.material.color = new Color(0,0,0,1*MenuManager.Instance.MenuPercent(11));
			this.guiText.enabled = true;
			this.guiText.text = "";
			
			// A non-null LoginStatus replaces the default prompt.
			if(MenuManager.Instance.LoginStatus != null) {
				this.guiText.text = MenuManager.Instance.LoginStatus;
			}
		} else if(MenuManager.Instance.MenuPercent(15)>0) {
			this.guiText.material.color = new Color(0,0,0,1*MenuManager.Instance.MenuPercent(15));
			this.guiText.enabled = true;
			this.guiText.text = "ENTER YOUR E-MAIL";
			
			if(MenuManager.Instance.LoginStatus != null) {
				this.guiText.text = MenuManager.Instance.LoginStatus;
			}
		} else if(MenuManager.Instance.MenuPercent(14)>0) {
			this.guiText.material.color = new Color(0,0,0,1*MenuManager.Instance.MenuPercent(14));
			this.guiText.enabled = true;
			this.guiText.text = "ENTER YOUR INFORMATION";
			
			if(MenuManager.Instance.LoginStatus != null) {
				this.guiText.text = MenuManager.Instance.LoginStatus;
			}
		} else if(MenuManager.Instance.MenuPercent(13)>0) {
			this.guiText.material.color = new Color(0,0,0,1*MenuManager.Instance.MenuPercent(13));
			this.guiText.enabled = true;
			this.guiText.text = "YOU MUST LOG IN FIRST";
			
			if(MenuManager.Instance.LoginStatus != null) {
				this.guiText.text = MenuManager.Instance.LoginStatus;
			}
		} else if(MenuManager.Instance.MenuPercent(2)>0) {
			// While menu 2 is active the text is cleared and stays hidden.
			this.guiText.text = "";
		} else if(MenuManager.Instance.MenuPercent(8)>0) {
			this.guiText.material.color = new Color(0,0,0,1*MenuManager.Instance.MenuPercent(8));
			this.guiText.enabled = true;
			this.guiText.text = "WAITING FOR OTHER PLAYERS. PRESS ACCELERATE TO CHANGE VIEW.";
		} else if(MenuManager.Instance.MenuPercent(6)>0) {
			this.guiText.material.color = new Color(0,0,0,1*MenuManager.Instance.MenuPercent(6));
			this.guiText.enabled = true;
			this.guiText.text = "RACE OPTIONS";
		} else if(MenuManager.Instance.MenuPercent(10)>0 || MenuManager.Instance.MenuPercent(9)>0) {
			
			float percent = MenuManager.Instance.MenuPercent(10) + MenuManager.Instance.MenuPercent(9);
			
			// When both leaderboard menus are active their sum is replaced by 1, giving full
			// opacity.
			if(MenuManager.Instance.MenuPercent(10)>0 && MenuManager.Instance.MenuPercent(9)>0)
				percent = 1;
			
			this.guiText.material.color = new Color(0,0,0,1*percent);
			this.guiText.enabled = true;
			this.guiText.text = "RACE LEADERBOARD";
			
			// The countdown shows only at full opacity and while NetCountdown is non-negative; N1
			// gives one decimal, so 4.26 reads 4.3.
			if(percent == 1 && Net.Instance.NetCountdown >= 0) {
				this.guiText.text = "RACE LEADERBOARD. TIME TO NEXT RACE: "+string.Format("{0:N1}",Net.Instance.NetCountdown);
			}
		} else if(MenuManager.Instance.MenuPercent(0)>0) {
			this.guiText.material.color = new Color(0,0,0,1*MenuManager.Instance.MenuPercent(0));
			this.guiText.enabled = MenuManager.Instance.MenuPercent(0)>0;
			
			if(MainScript.Instance.BestTime>=0) { // Only show the best time leaderboard if we actually achieved a time
				float time = MainScript.Instance.BestTime;
				// For 75.5 seconds: min 1, sec 15, mil 500, shown as 01:15:500.
				int min = (int)Mathf.Floor(time/60);
				int sec = (int)Mathf.Floor((time-min*60));
				int mil = (int)Mathf.Floor((time-sec-min*60)*1000);
				this.guiText.text = "BEST TIME "+min.ToString("00")+":"+sec.ToString("00")+":"+mil.ToString("000");
			} else {
				this.guiText.text = "";
			}
		} else if(MenuManager.Instance.MenuPercent(1)>0) {
			this.guiText.material.color = new Color(0,0,0,1*MenuManager.Instance.MenuPercent(1));
			this.guiText.enabled = MenuManager.Instance.MenuPercent(1)>0;
			
			if(PhotonNetwork.isMasterClient || PhotonNetwork.isNonMasterClientInRoom) {
				// The local client is subtracted, so a player list of 3 reads WITH 2 OTHER
				// PLAYERS.
				this.guiText.text = "IN COURSE "+PhotonNetwork.room.name+" WITH "+(PhotonNetwork.playerList.Length-1)+" OTHER PLAYERS";
			} else {
				this.guiText.text = "CONNECTING...";
			}
			
		}
		
	}
}
