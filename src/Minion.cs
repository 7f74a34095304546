/*
 * Tracks one minion's team (0 for civilians, 1 blue, 2 red) and converts it by filling a
 * team-colored health bar. Its child trigger areas report contacts through Discover, AddColor and
 * StopColor, and the hero's spell calls HeroAttack. Update then feeds the bar once per frame for
 * every listed enemy and steers the NavMeshAgent toward a discovered target. ChangeTeam pushes the
 * new type to the Wandering component and to both child areas, so all three stay in step for later
 * trigger checks. Start has to run before the children call in, because it caches the bar and the
 * child scripts.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

using UnityEngine.UI;

public class Minion : MonoBehaviour {

	private Vector3 newPosition = new Vector3(0, 0, 0);
	private Vector3 inputDir = new Vector3(0, 0, 0);

	public Player myLeader;
	public PlayerControl myLeaderControl;

	private float moveTowardEnemySpeed = 20;
	private float inputSpeed = 100;

	private bool canAttack = true;

	public int minionType;
	public Material[] mats;

    private HealthBar healthBar;
    
	private bool moveTowardEnemy = false;
	private bool isAttacking = false;
	private Vector3 enemyPos = new Vector3(0, 0, 0);
	private GameObject myTarget;


	private List<GameObject> myEnemies = new List<GameObject>();

	public float maxHealth = 100;
    
	private float health;
	/// <summary>
	/// Bar units added per second for each enemy in range while converting. heroAttackHealth is the
	/// larger per-second rate that HeroAttack uses.
	/// </summary>
	private float attackHealth = 20;
    private float heroAttackHealth = 80;
    private bool isColorChanging = false;

	private MinionDiscover discoverAOI;
	private MinionAttack attackAOI;

    public Player[] players = new Player[2]; // 0 - player1 and 1 - player2

	private bool viewDebugLines = false;

	private bool needsToDie = false;

	private float distToLeader;
	private TextMesh text;

	public NavMeshAgent agent;

	// Use this for initialization
	void Start () {
        players[0] = GM.instance.P1.GetComponent<Player>();
        players[1] = GM.instance.P2.GetComponent<Player>();
		text = transform.FindChild ("Info").GetComponent<TextMesh> ();
		discoverAOI = transform.FindChild("Discover AOI").GetComponent<MinionDiscover>();
		attackAOI = transform.FindChild("Attack AOI").GetComponent<MinionAttack>();
        healthBar = transform.FindChild("Health Bar").GetComponent<HealthBar>();
        health = maxHealth;

        // The bar starts filled with the minion's own color. No color is added for a civilian.
        if (minionType == 1)
            healthBar.IncreaseBlueHealth(maxHealth);
        else if (minionType == 2)
            healthBar.IncreaseRedHealth(maxHealth);

        SetChildMinionTypes ();
		// Gives Wandering its owner at spawn so tint, tag and animator match the starting type.
		GetComponent<Wandering> ().SetOwner (minionType);

		text.text = string.Empty;
	}

	// Set the minion types of the childs.
	private void SetChildMinionTypes(){
		discoverAOI.SetMinionType (minionType);
		attackAOI.SetMinionType (minionType);
	}

	// Update is called once per frame
	void Update () {
        // Each frame, every entry in myEnemies adds 20 × deltaTime of its own color. Two blue
        // enemies at 60 fps add about 0.67 blue per frame, or 40 per second. A duplicated entry
        // counts twice.
        if (isColorChanging)
        {
            // loop over minions and check minion type
            for (int i = 0; i < myEnemies.Count; i++)
            {
                int encounterType = myEnemies[i].GetComponent<Minion>().minionType;
                // increase the fill bar
                if (encounterType == 1)
                {
                    healthBar.IncreaseBlueHealth(attackHealth * Time.deltaTime);
                }
                else if (encounterType == 2)
                {
                    healthBar.IncreaseRedHealth(attackHealth * Time.deltaTime);
                }
            }

            // Once the bar is full, the minion joins whichever color the bar reports and stops
            // converting.
            if (healthBar.IsHealthBarFull())
            {
                isColorChanging = false;
                ChangeTeam(healthBar.GetCurrentType());
            }
        }

        if (needsToDie)
            Die();

		// Squared distance skips the square root, so compare it against squared ranges.
		if(myLeader != null){
			// distance between hero and minions
			distToLeader = (myLeader.transform.position - transform.position).sqrMagnitude;
		}

		if(moveTowardEnemy)
		{
			// If the target already shares this minion's team, for example after being converted,
			// the chase is dropped.
			if (myTarget.GetComponent<Minion> ().minionType == minionType) {
				ChangedTargetEnemy ();
			} else {
				newPosition = Vector3.zero;

				// 1. add that enemies vector direction to my current position
				// this is how to use Seek when dealing with CharacterControllers
				enemyPos = myTarget.transform.position;
				// The offset is added and then the position is added back, so newPosition ends up
				// at the enemy: from (1,0,1) toward (4,0,5) the offset is (3,0,4) and the sum is
				// (4,0,5).
				newPosition += enemyPos - transform.position;

				if(viewDebugLines)
					Debug.DrawLine(transform.position, enemyPos, Color.red);

				newPosition += transform.position;

				// 4. then move the agent towards that position! easiest thing of all!
				if (minionType != 0)
				{
					agent.SetDestination(newPosition);
                    GetComponent<Wandering>().CancelRoute();
                }

				if(viewDebugLines)
					Debug.DrawLine(transform.position, newPosition, Color.yellow);
				if(viewDebugLines)
					Debug.DrawLine(transform.position, transform.position + inputDir, Color.green);
			}
		}
		

	}
    
	/// <summary>
	/// Called by the spell box with player 1 or 2; adds 80 × deltaTime of that player's color.
	/// While the bar isn't full, each call sets the minion to civilian. Once it fills and the
	/// minion isn't already that player's, fireworks and a camera shake play at the minion and it
	/// joins the player.
	/// </summary>
	public void HeroAttack(int whichPlayer)
	{
        if (whichPlayer == 1)   // blue
        {
            healthBar.IncreaseBlueHealth(heroAttackHealth * Time.deltaTime);
        }
        else if (whichPlayer == 2)
        {
            healthBar.IncreaseRedHealth(heroAttackHealth * Time.deltaTime);
        }
        if (healthBar.IsHealthBarFull())
        {
            if (minionType != whichPlayer)
            {
                isColorChanging = false;
                GM.instance.fireworks.transform.position = transform.position;
                GM.instance.fireworks.Play();
                CamMaster.instance.StartCoroutine("CamShake", 0.10f);
                ChangeTeam(whichPlayer);
            }
        }
        else
        {
            ChangeTeam(0);
        }
	}

	/// <summary>
	/// Records the attacker and marks the minion as attacking, which makes Discover ignore new
	/// targets until StopAttack clears the flag.
	/// </summary>
	public void Attack(GameObject enemy)
	{
		print ("I'm being attacked");

		if(canAttack)
		{
			// add to myenemies list
			myEnemies.Add(enemy);

			// start attacking anim
			isAttacking = true;
		}
	}

	/// <summary>
	/// Removes the enemy only while attacking, so a stop with no matching attack leaves the list
	/// untouched.
	/// </summary>
	public void StopAttack(GameObject enemy){
		print ("STOP");

		if(isAttacking)
		{
			myEnemies.Remove(enemy);

			// halt attacking anim
			isAttacking = false;
		}
	}

    /// <summary>
    /// Registers an enemy whose presence fills the bar in Update. Also hands Wandering owner 0,
    /// which retints, retags and re-animates the minion as a civilian only if it wasn't one
    /// already. Entering twice adds two entries.
    /// </summary>
    public void AddColor(GameObject enemy)
    {
        if (canAttack)
        {
            // add enemy to list
            myEnemies.Add(enemy);

            // trigger color lerping
            isColorChanging = true;

            // stops movement behaviour
            GetComponent<Wandering>().SetOwner(0);
        }
    }

    /// <summary>
    /// List.Remove drops only one matching entry, and conversion keeps running while any entries
    /// remain.
    /// </summary>
    public void StopColor(GameObject enemy)
    {
        if (canAttack)
        {
            // remove enemy from list 
            myEnemies.Remove(enemy);

            // stop color lerping once no enemy is left
            isColorChanging = myEnemies.Count > 0;

        }
    }

    /// <summary>
    /// Hides the child parts and then the whole object. Nothing is destroyed, so the object still
    /// exists inactive.
    /// </summary>
    private void Die()
	{
		transform.FindChild ("Geo").gameObject.SetActive(false);
		transform.FindChild ("Discover AOI").gameObject.SetActive(false);
		transform.FindChild ("Attack AOI").gameObject.SetActive(false);
		transform.FindChild ("Geo AOI").gameObject.SetActive(false);

		isAttacking = false;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// A target is taken only when not attacking; a later call replaces the current target.
	/// </summary>
	public void Discover(GameObject enemy)
	{
		if(!isAttacking)
		{
            moveTowardEnemy = true;
            myTarget = enemy;
            
		}
	}

	/// <summary>
	/// Any enemy leaving stops the chase, not only the current target, and myTarget is kept.
	/// </summary>
	public void Undiscover(GameObject enemy)
	{
		moveTowardEnemy = false;
	}

	public void ChangedTargetEnemy()
	{
		myTarget = null;
		moveTowardEnemy = false;
	}


	/// <summary>
	/// Disabling Wandering stops its Update but not its coroutines that are already running.
	/// </summary>
	public void ChangeTeam(int newMinionType)
	{
		minionType = newMinionType;
		GetComponent<Wandering>().SetOwner(newMinionType);
		SetChildMinionTypes ();

		gameObject.GetComponent<Wandering>().enabled = false;
	}

	private void SetColor()
	{
	}

    /// <summary>
    /// Clamps value to the source range, then maps it linearly: Remap(5, 0, 10, 0, 100) gives 50,
    /// and Remap(15, 0, 10, 0, 100) clamps to 10 and gives 100.
    /// </summary>
    public static float Remap(float value, float sourceMin, float sourceMax, float destMin, float destMax)
    {
        if (value < sourceMin)
        {
            value = sourceMin;
        }
        if (value > sourceMax)
        {
            value = sourceMax;
        }

        return (value - sourceMin) * (destMax - destMin) / (sourceMax - sourceMin) + destMin;
    }
}
