using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// photonView and networked destroy need a PhotonView on the same object.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class BlockItem : Photon.MonoBehaviour {
	
	/// <summary>
	/// Seconds before the block removes itself.
	/// </summary>
	private float _RemaingTime = 45.0f;
	
	// Use this for initialization
	void Start () {
		Blocks.Add(this);
	}
	
	// Update is called once per frame
	void Update () {
		
		_RemaingTime -= (Time.deltaTime);		
		if(_RemaingTime < 0f){
			if(PhotonNetwork.connected){
				// Only the owner may network-destroy. Other clients keep it until the owner's
				// destroy arrives.
				if(photonView.isMine){
					PhotonNetwork.Destroy(gameObject);
				}
			}else{
				Destroy(gameObject);
			}
		}
		
	}
	
	/// <summary>
	/// Keeps the static registry free of destroyed blocks, for both local and networked destroys.
	/// </summary>
	void OnDestroy () {
		Blocks.Remove(this);
	}
	
	public static List<BlockItem> Blocks = new List<BlockItem>();
	
	
	
	/// <summary>
	/// Destruction is deferred to end of frame, so indexes stay valid during the loop. Online,
	/// PhotonNetwork.Destroy is called on this client's own blocks; the others go on this client only.
	/// </summary>
	public static void ClearAll(){
		for(int i=0; i<Blocks.Count; i++){
			if(PhotonNetwork.connected && Blocks[i].photonView.isMine){
				PhotonNetwork.Destroy(Blocks[i].gameObject);
			}else{
				Destroy(Blocks[i].gameObject);
			}
		}
	}
}
