/*
 * Lives on a minion's "Discover AOI" child. It starts the parent Minion's chase when a minion of
 * another team enters and ends it when one leaves. Civilians never start chases, and the collider
 * is cycled so enemies already inside fire enter again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MinionDiscover : MonoBehaviour {
	private GameObject minion;
	private Minion minionScript;
	public int minionType;

	void Start () {
		minion = transform.parent.gameObject;
		minionScript = minion.GetComponent<Minion>();
		StartCoroutine(CycleCollider());
	}
	void Update () {
	}

	public void SetMinionType(int newMinionType){
		minionType = newMinionType;
	}

	/// <summary>
	/// Each loop turns the collider off for a random 0 to 0.25 seconds, then on for a second,
	/// re-triggering enter for anything still overlapping.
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
	// Check with objects is in the discover AOI.
	void OnTriggerEnter(Collider col){
		// Dont discover if civillian.
		if(minionType == 0){
			return;
		}
		int encounterType = col.transform.parent.gameObject.GetComponent<Minion>().minionType;
		if(encounterType != minionType){
			Discover(col);
		}
	}
	/// <summary>
	/// Exit is not gated on civilians, so it can still clear a chase after this minion has become
	/// one.
	/// </summary>
	void OnTriggerExit(Collider col){
		int encounterType = col.transform.parent.gameObject.GetComponent<Minion>().minionType;
		if(encounterType != minionType){
			Undiscover(col);
		}
	}

	void Discover(Collider col){
		minionScript.Discover(col.transform.parent.gameObject);
	}

	void Undiscover(Collider col){
		minionScript.Undiscover(col.transform.parent.gameObject);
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
