/*
 * Floating text that clones itself as a black drop shadow, climbs one unit per second and keeps
 * full opacity for the first half of its 2.5 second life before fading. Good sets its tint; it
 * faces the main camera after each move and destroys itself when time runs out.
 */
using UnityEngine;
/*
 * 
 * 
 * class for making ui text bleed into existance
 * 
 * 
 * */
public class UIBleed : MonoBehaviour {
	
	public const int GOOD = 0;
	public const int NORMAL = 1;
	public const int BAD = 2;
	
	
	public int Good = GOOD;
	private float lifeTotal = 2.5f;
	private float lifetime = 2.5f;
	
	private GameObject _Shadow;
	
	// Use this for initialization
	void Start () {
		
		// The clone also copies UIBleed, which is removed so the clone neither spawns shadows nor
		// fades by itself.
		_Shadow = (GameObject)Instantiate(gameObject);
		Destroy(_Shadow.GetComponent<UIBleed>());
		_Shadow.GetComponent<TextMesh>().color = new Color(0,0,0);
		_Shadow.transform.parent = transform;
		float dist = 0.3f;
		_Shadow.transform.localPosition = new Vector3(dist, -dist, -dist);
		_Shadow.transform.localRotation = Quaternion.identity;
		_Shadow.transform.localScale = new Vector3(1,1,1);
		
		
	}
	
	// Update is called once per frame
	void Update () {
		
		lifetime -= Time.deltaTime;
		
		transform.localPosition = new Vector3(0, transform.localPosition.y + 1*Time.deltaTime, 0);
       
	
		float n = (lifetime / lifeTotal);//0 to 1		
		float m = 1f;
		// m is 1 while half the life remains, then sqrt(2n): at n = 0.25 it is about 0.707, and
		// negative n gives 0.
		if(n <0.5f){
			m = Tween.sqrt(n*2);
		}
		if(Good == GOOD){
			GetComponent<TextMesh>().color = new Color(0.7f, 0.7f, 1f, m);
		}else if(Good == BAD){
			GetComponent<TextMesh>().color = new Color(1f, 0.7f, 0.7f, m);			
		}else{
			GetComponent<TextMesh>().color = new Color(1f, 1f, 1f, m);
		}
		_Shadow.GetComponent<TextMesh>().color = new Color(0,0,0,m * 0.85f);
		if(lifetime < 0f){
			 Destroy(gameObject);
		}
		
	}
	void LateUpdate () {
		transform.LookAt(Camera.main.transform.position, Vector3.up);
	}
}
