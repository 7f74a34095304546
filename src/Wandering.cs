/*
 * Moves a minion over the NavMesh and shows its team. Wander loops, picking random reachable
 * points nearby. GoToRallyPoint stops it and walks to a beacon, drawing the remaining path with a
 * line renderer that shrinks as corners are passed, then resumes wandering. SetOwner swaps tint,
 * tag and animator controller for the team and asks GM to update the army. Coroutines are started
 * by name so CancelRoute can stop WalkOnPath alone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Wandering : MonoBehaviour {

	private float wanderRange = 5;
	private float distance;

    public int owner;
	private bool wandering = true;
    
	private Vector3 randPos;
	private Vector3 randPosREAL;

	//nav mesh stuff
	[Header("Caches")]
	public NavMeshAgent agent;
	public SpriteRenderer sr;
	private PlayerControl pc;
	private NavMeshHit playAreaHit;
	public bool beaconEngaged = false;

	public SpriteRenderer beaconIcon;
	public LineRenderer lr;
	public ParticleSystem parti;
	public SpriteRenderer icon;
	public Transform iconRoot;

	public Animator animCiv;
	public RuntimeAnimatorController civController;
	public RuntimeAnimatorController bluController;
	public RuntimeAnimatorController redController;
	/// <summary>
	/// Area mask passed to NavMesh.SamplePosition, limiting which points Wander may pick.
	/// </summary>
	private int playArea = 8;

	// Use this for initialization
	void Start () {
	}
	IEnumerator EnterField(Vector3 fieldPos)
	{
		// go towards nextPos
		agent.SetDestination(fieldPos);
		// Waiting one frame lets the agent compute its path before remainingDistance is read.
		yield return null;

		while(agent.remainingDistance > 0.05f)
		{
			yield return null;
		}

		yield return new WaitForSeconds(Random.Range(0.1f, 3f));

		StartCoroutine("Wander");
	}
	
	// Update is called once per frame
	void FixedUpdate () {
    }



	void Update (){
		if (Input.GetKeyDown (KeyCode.Y)) {
			print ("Getting data from: "+ owner);
			print (animCiv);
			print ("FLOATS is : " + animCiv.GetFloat ("move"));
		}
	}
    private IEnumerator Wander()
    {
        while (wandering)
        {
            bool found = false;
            float x = 0f;
            float z = 0f;

            // Tries random offsets inside a 10 by 10 square around the minion and snaps each one
            // to the nearest NavMesh point within 1 unit. From (10,0,10), an offset of (-3, 2)
            // tests (7,0,12). Every attempt, hit or miss, waits half a second.
            while (found == false)
            {

                x = Random.Range(-wanderRange,wanderRange);
                z = Random.Range(-wanderRange,wanderRange);

                randPos = new Vector3(transform.position.x + x,
                                  transform.position.y,
                                  transform.position.z + z);
                Debug.DrawLine(transform.position, randPos, Color.yellow);

                if (NavMesh.SamplePosition(randPos, out playAreaHit, 1f, playArea))
                {
                    found = true;
                    randPosREAL = playAreaHit.position;
                }
                yield return new WaitForSeconds(.5f);
            }

            // The sprite faces left when the target is left of the minion or at the same x.
            sr.flipX = randPosREAL.x <= transform.position.x;
            distance = Vector3.Distance(transform.position, randPosREAL);
            
            // Targets nearer than 0.05 are not sent to the agent, so the wait below uses its
            // previous destination.
            if (distance >= 0.05f) // Reset if this is very close. //GOOD
            {
                agent.SetDestination(randPosREAL);
                yield return new WaitForSeconds(Random.Range(0.1f, 3f));
            }

            while (agent.remainingDistance > 0.05f)
            {
                yield return null;
            }
            
        }
    }

	public void SetOwner(int whichPlayer){
		// Each branch runs only on a real change of owner, so GM.UpdateArmy is called once per
		// switch. The tags set here are the ones SpellBox checks for.
		if (whichPlayer == 0 && owner != 0) {
			pc = GM.instance.P1.GetComponent<PlayerControl> ();
			animCiv.runtimeAnimatorController = civController;
			sr.color = Color.white;
			animCiv = this.sr.GetComponent<Animator>();
			owner = whichPlayer;
			gameObject.tag = "Civ";
			GM.instance.UpdateArmy ();
		}
		if(whichPlayer == 1 && owner != 1){
			pc = GM.instance.P1.GetComponent<PlayerControl> ();
			animCiv.runtimeAnimatorController = bluController;
			sr.color = GM.instance.blueTint;
			owner = whichPlayer;
			animCiv = this.sr.GetComponent<Animator>();
			gameObject.tag = "Army1";
			GM.instance.UpdateArmy ();
		}else if(whichPlayer == 2 && owner != 2){
			pc = GM.instance.P2.GetComponent<PlayerControl> ();
			sr.color = GM.instance.redTint;
			animCiv.runtimeAnimatorController = redController;
			owner = whichPlayer;
			animCiv = this.sr.GetComponent<Animator>();
			gameObject.tag = "Army2";
			GM.instance.UpdateArmy ();
		}
	}

	/// <summary>
	/// StopAllCoroutines ends Wander and any earlier walk before the new walk starts.
	/// </summary>
	public void GoToRallyPoint(Vector3 beaconPos){
		StopAllCoroutines();
		beaconEngaged = true;
		beaconIcon.enabled = true;
		StartCoroutine("WalkOnPath", beaconPos);
	}

	IEnumerator WalkOnPath(Vector3 beaconPos){

        agent.SetDestination(beaconPos);

        // Detaching the icon root leaves the marker at the beacon while the minion moves.
        iconRoot.parent = null;
        iconRoot.position = beaconPos;
        iconRoot.gameObject.SetActive(true);

        // Any owner other than 1, civilians included, gets the second icon.
        icon.sprite = (owner == 1) ? GM.instance.m1Icon : GM.instance.m2Icon;
        yield return null;

        // After one frame, the path's corners are copied into the line renderer.
        NavMeshPath path = agent.path;
        lr.numPositions = path.corners.Length;
        lr.enabled = true;
		for (int i = 0; i < path.corners.Length; i++){
			lr.SetPosition(i, path.corners [i]);
		}

        var lineNode = 0;
        yield return null;
        // lineNode counts corners reached within 0.5 units. Every point before it is pulled onto
        // the minion, stacked 0.1 lower per step behind, which hides walked segments. With
        // lineNode 2, point 0 sits 0.2 below the minion and point 1 sits 0.1 below.
        while (agent.remainingDistance > 0.5f)
        {
			Vector3 fixedPos = this.transform.position;
			fixedPos.y = 0.1f;
			Vector3 stack = new Vector3 (0, 0.1f, 0);
			for (int i = 0; i < lr.numPositions; i++)
			{
				if (i < lineNode && lineNode < lr.numPositions)
				{
					lr.SetPosition(i, (fixedPos - (stack * (lineNode - i))));
				}
			}

			if (lineNode < lr.numPositions)
			{
				var distanceFromPos = Vector3.Distance(fixedPos, lr.GetPosition(lineNode));
				if (distanceFromPos < 0.5f) {
					lineNode++;
				}
			}
            yield return null;
        }

        // On arrival within 0.5 units, the marker and line are hidden and wandering resumes.
        iconRoot.gameObject.SetActive(false);
        lr.enabled = false;
        StartCoroutine("Wander");
        DisengageRally();
	}

    /// <summary>
    /// Stops only the rally walk, by name; wandering is not restarted here.
    /// </summary>
    public void CancelRoute()
    {
        StopCoroutine("WalkOnPath");
        iconRoot.gameObject.SetActive(false);
        lr.enabled = false;
        DisengageRally();
    }


    public void DisengageRally()
    {
        beaconEngaged = false;
        beaconIcon.enabled = false;
    }
}
