/*
 * Reads one player's axes and buttons each frame and drives either the hero or the rally beacon.
 * In hero mode the CharacterController follows the axes, and holding cast shows the spell box
 * while the hero glides to a stop. The mode button switches to beacon mode, where the axes slide
 * the beacon within the arena walls and cast plants it. Start must set the input names before
 * Update reads them.
 */
using UnityEngine;

public class PlayerControl : MonoBehaviour {

	public enum Mode
	{
		heroMode, 	// Running around
		beaconCast 	// Placing a rally point
	}

	public int player; // 1 left, 2 is right
	private float hori, verti;
	public Vector2 movement;
	private bool casting;

	 private float speed = 7f;
	 private float beaconSpeed = 20f;

	[Header("Caches")]
	public CharacterController CC;
	public SpriteRenderer SR;
	public SpellBox spellBox;
	public Transform leftNode;
	public Transform rightNode;
	public ParticleSystem transmission;
	public ParticleSystem lightning;
	public Animator anim;
	public Beacon beacon;
	public Mode mode;

	//state
	private float tempH, tempV, tempT;	// Temp Horizontal and temp Vertical and tempTime

	private string pHori;
	private string pVerti;
	private string pCast;
	private string pMode;

	void Start () {
		mode = Mode.heroMode;

		// Any player value other than 1 gets the second player's input names.
		pHori = player == 1 ? "Hori_p1" : "Hori_p2";
		pVerti = player == 1 ? "Verti_p1" : "Verti_p2";
		pCast = player == 1 ? "Cast_p1" : "Cast_p2";
		pMode = player == 1 ? "Mode_p1" : "Mode_p2";

		spellBox.SetChar (player);
	}

	void Update () {
		hori = Input.GetAxis (pHori);
		verti = Input.GetAxis (pVerti);

		// Height is forced back to 1 every frame.
		Vector3 tempPos = transform.position;
		tempPos.y = 1f;
		transform.position = tempPos;
		if (Input.GetButtonDown (pMode)) {
			// Leaving beacon mode recalls deployed minions. Entering it resets the beacon and
			// cancels any cast, so the spell box isn't left active.
			if (mode != Mode.heroMode) {
				beacon.UnDeployMinions ();
				mode = Mode.heroMode;
			} else {
				mode = Mode.beaconCast;
				beacon.Init ();
				if (casting) {
					casting = false;
					spellBox.gameObject.SetActive (false);
					lightning.gameObject.SetActive (false);
				}
			}
		}

		if (mode == Mode.heroMode) {
			if (!casting) {
				CC.Move (new Vector3 (hori, 0, verti) * speed * Time.deltaTime);
				tempH = hori;
				tempV = verti;
				// tempH and tempV keep the last input so a cast can ease it out, and tempT
				// restarts at zero for that fade.
				tempT = 0;

				anim.SetFloat ("move", CC.velocity.magnitude);
				anim.SetBool ("transmit", false);
			} else {
				// tempT grows by 2 per second and Lerp clamps it at 1, so the stored input reaches
				// zero about half a second into a cast. At 60 fps the first frame cuts an input of
				// 1 to about 0.97.
				tempT += Time.deltaTime * 2f;
				tempH = Mathf.Lerp (tempH, 0f, tempT);
				tempV = Mathf.Lerp (tempV, 0f, tempT);

				CC.Move (new Vector3 (tempH, 0, tempV) * speed * Time.deltaTime);
				anim.SetBool ("transmit", true);
			}

			movement = new Vector2 (tempH, tempV) * speed;

			// Facing changes only on horizontal input, so the hero keeps its side when still, and
			// the spell box moves to the node on that side.
			if (hori != 0) {
				SR.flipX = hori < 0;
				spellBox.transform.localPosition = SR.flipX ? leftNode.localPosition : rightNode.localPosition;
				spellBox.transform.localRotation = SR.flipX ? leftNode.localRotation : rightNode.localRotation;
			}


			if (Input.GetButtonDown (pCast)) {			// On press
				casting = true;
				spellBox.gameObject.SetActive (true);
			}

			if (Input.GetButtonUp (pCast)) {			// On Release
				casting = false;
				spellBox.gameObject.SetActive (false);
				lightning.gameObject.SetActive (false);
			}
		} else if (mode == Mode.beaconCast) {
			BeaconMove ();
			if (Input.GetButtonDown (pCast)) {
				beacon.Plant ();
			}
		}
	}

	/// <summary>
	/// Each direction moves the beacon only while it is still inside the wall on that side. Walls 2
	/// and 3 bound x on the left and right; walls 0 and 1 bound z at the top and bottom.
	/// </summary>
	private void BeaconMove(){
		
		if (hori < 0) {
			if (beacon.transform.position.x > GM.instance.walls [2].position.x) {
				beacon.transform.Translate (new Vector3 (hori * beaconSpeed * Time.deltaTime, 0, 0));
			}
		}
		if (hori > 0) {
			if (beacon.transform.position.x < GM.instance.walls [3].position.x) {
				beacon.transform.Translate (new Vector3 (hori * beaconSpeed * Time.deltaTime, 0, 0));
			}
		}
		if (verti > 0) {
			if (beacon.transform.position.z < GM.instance.walls [0].position.z) {
				beacon.transform.Translate (new Vector3 (0, 0, verti * beaconSpeed * Time.deltaTime));
			}
		}
		if (verti < 0) {
			if (beacon.transform.position.z > GM.instance.walls [1].position.z) {
				beacon.transform.Translate (new Vector3 (0, 0, verti * beaconSpeed * Time.deltaTime));
			}
		}
	}


}
