/*
 * Sits on a minion's "Attack AOI" child and forwards contacts with minions of another team to the
 * parent Minion's AddColor and StopColor, also toggling the other minion's attack animation. Every
 * collider that enters needs a parent holding a Minion. minionType is kept current by
 * Minion.SetChildMinionTypes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MinionAttack : MonoBehaviour {
	private GameObject minion;
	private Minion minionScript;
	public int minionType;

	void Start () {
		minion = transform.parent.gameObject;
		minionScript = minion.GetComponent<Minion>();
	}

	public void SetMinionType(int newMinionType){
		minionType = newMinionType;
	}

	/// <summary>
	/// Switches the sphere collider off for 0 to 0.25 seconds, then on for 1 second, in a loop, so
	/// overlapping objects fire enter and exit again.
	/// </summary>
	IEnumerator CycleCollider()
	{
		while(true)
		{
			float waitTime = Random.Range(0, 0.25f);

			GetComponent<SphereCollider> ().enabled = false;
			yield return new WaitForSeconds(waitTime);
			GetComponent<SphereCollider> ().enabled = true;
			yield return new WaitForSeconds(1);
		}
	}

	// Check with objects is in the attack AOI.
	void OnTriggerEnter(Collider col){
		int encounterType = col.transform.parent.gameObject.GetComponent<Minion>().minionType;

		// A soldier's area ignores civilians, but a civilian's area still registers soldiers, so
		// soldiers convert civilians by standing near them.
		if(minionType != 0 && encounterType == 0){
			// Do soldiers in only Attack AOI.
			return;
		}
		if(minionType != encounterType){
			AddColor (col);
			// ANIM TEST
			col.transform.root.GetComponent<AnimMaster>().Attack();
		}
	}

	void OnTriggerExit(Collider col){
		int encounterType = col.transform.parent.gameObject.GetComponent<Minion>().minionType;

		// Exit ignores civilians, matching the enter check, so a civilian leaving a soldier's area
		// removes nothing.
		if(encounterType == 0){
			return;
		}
		if(minionType != encounterType){
			if (encounterType == 1 || encounterType == 2)
			{
				StopColor (col);
				// ANIM TEST
				col.transform.root.GetComponent<AnimMaster>().StopAttack();
			}
		}
	}

	void StopAttack(Collider col){
		minionScript.StopAttack(col.transform.parent.gameObject);
	}

	void ChangeTeam(Collider col){
		minionScript.ChangeTeam(GetEncounterType(col));
	}

	void AddColor (Collider col)
    {
        minionScript.AddColor(col.transform.parent.gameObject);
    }

    void StopColor(Collider col)
    {
        minionScript.StopColor(col.transform.parent.gameObject);
    }

	int GetEncounterType(Collider col){
		return col.transform.parent.gameObject.GetComponent<Minion>().minionType;
	}

	bool IsEncounterPlayer(Collider col){
		if(col.transform.parent == null){
			return false;
		}
		return col.transform.parent.gameObject.GetComponent<Player>() != null;
	}
}
