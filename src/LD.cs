/*
 * At start, activates one random entry of lvls and leaves the rest unchanged.
 */
using UnityEngine;

public class LD : MonoBehaviour {

    public GameObject[] lvls;

    // Use this for initialization
    void Start () {

        lvls[Random.Range(0, lvls.Length)].SetActive(true);

	}
	
}
