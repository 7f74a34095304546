/*
 * Keeps a player type set through SetPlayerType and caches the parent object's Player component at
 * start.
 */
using UnityEngine;

public class PlayerAOI : MonoBehaviour {
	private GameObject player;
	private Player playerScript;

	public int playerType;

	void Start () {
		player = transform.parent.gameObject;
		playerScript = player.GetComponent<Player>();
	}
	void Update () {
	}

	public void SetPlayerType(int newPlayerType){
		playerType = newPlayerType;
	}

}
