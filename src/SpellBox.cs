/*
 * While a minion tagged Civ, Army1 or Army2 overlaps, calls its HeroAttack with this player.
 */
using UnityEngine;

public class SpellBox : MonoBehaviour {
	private int player;

	public void SetChar(int p){
		player = p;
	}

	void OnTriggerStay (Collider other){
		if (other.tag == "Civ" || other.tag == "Army1" || other.tag == "Army2") {
			other.GetComponent<Minion> ().HeroAttack (player);
		}
	}
}
