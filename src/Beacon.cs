/*
 * Places a player's beacon and pulls army members to it: Init moves and shows it at the owner's
 * player, Plant hides the ring and calls one member, and UnDeployMinions hides it and releases
 * every engaged member. The owner's army array is read from GM and kept in zeArmy for that
 * release.
 */
using UnityEngine;

public class Beacon : MonoBehaviour {

    public int owner; //1=p1, 2=p2
    public ParticleSystem parti;
    public Transform root;
    public SpriteRenderer icon;
    public Transform ring;

    GameObject[] zeArmy;

    public void Init()
    {
        transform.position = (owner == 1) ? GM.instance.P1.transform.position : GM.instance.P2.transform.position;
        ring.gameObject.SetActive(true);
        root.gameObject.SetActive(true);
        icon.sprite = (owner == 1) ? GM.instance.m1Icon : GM.instance.m2Icon;
    }

    public void Plant()
    {
        ring.gameObject.SetActive(false);
        SummonMinion();
    }

    public void SummonMinion()
    {
        // Only members closer than 100 units count, so if none qualify or all are engaged, nobody
        // is summoned.
        float smallest = 100f;
        GameObject smallestObject = null;
        zeArmy = (owner == 1) ? GM.instance.p1Army : GM.instance.p2Army;

        if (zeArmy.Length > 0)
        {
            foreach (GameObject military in zeArmy)
            {
                float dist = Vector3.Distance(military.transform.position, transform.position);
                Wandering w = military.GetComponent<Wandering>();
                // Example: with members at 12 and 5 units, where the one at 5 is already engaged,
                // the one at 12 is chosen.
                if (dist < smallest && !w.beaconEngaged)
                {
                    smallest = dist;
                    smallestObject = military;
                }
            }
            if (smallestObject != null)
                smallestObject.GetComponent<Wandering>().GoToRallyPoint(transform.position);
        }
    }

    public void UnDeployMinions()
    {
        root.gameObject.SetActive(false);
        // zeArmy stays null until SummonMinion has run, so undeploying before any plant only hides
        // the root.
        if (zeArmy != null)
        {
            if (zeArmy.Length > 0)
            {
                foreach (GameObject military in zeArmy)
                {
                    if (military.GetComponent<Wandering>().beaconEngaged)
                    {
                        military.GetComponent<Wandering>().DisengageRally();
                    }
                }
            }
        }
    }
}
