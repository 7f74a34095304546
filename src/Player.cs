/*
 * Holds a player's type, 1 or 2, which SetChildMinionTypes hands to its area script.
 */
using UnityEngine;

public class Player : MonoBehaviour {
	// The type of player. 1 or 2.
	public int playerType;
	public bool isPlayer;

	private PlayerAOI geoAOI;

	void Start () {
	}

	private void SetChildMinionTypes(){
		geoAOI.SetPlayerType (playerType);
	}
	void Update () {
	}

}
