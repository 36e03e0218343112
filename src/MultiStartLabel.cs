/*
 * Rewrites the sibling UILabel every frame from the shared Net state: a player count while
 * waiting, a countdown while selecting a course, and a fixed message in any other state.
 */
using UnityEngine;

public class MultiStartLabel : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		if(Net.Instance.NetState == NetStateEnum.WAITING_FOR_PLAYERS) {
			if(PhotonNetwork.playerList.Length<2) {
				GetComponent<UILabel>().text = "WAITING FOR PLAYERS";
			} else {
				GetComponent<UILabel>().text = "START "+ (PhotonNetwork.playerList.Length) +" PLAYERS";
			}
		} else if(Net.Instance.NetState == NetStateEnum.SELECT_COURSE) {
			
			bool ready = Net.Instance.IsPlayerReady;
			if(ready) {
				// Ceiling rounds the countdown up, so 2.3 seconds left shows as 3.
				GetComponent<UILabel>().text = "STARTING IN "+ (System.Math.Ceiling(Net.Instance.NetCountdown));
			} else {
				GetComponent<UILabel>().text = "READY? "+ (System.Math.Ceiling(Net.Instance.NetCountdown));
			}
		} else {
			GetComponent<UILabel>().text = "STARTING...";
		}
	}
}
