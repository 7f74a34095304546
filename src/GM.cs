/*
 * Runs the match as a singleton. A Cast press on the title starts LevelSequence, which spawns each
 * level's civilians and fills a timer bar over its duration. UpdateArmy recounts both armies by
 * tag, updates the scores and ends the game once either army passes 180. GameOver shows the winner
 * or draw image and, after three seconds, lets a Cast press reload the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GM : MonoBehaviour {

    public Transform[] walls;
    public Transform[] spawnPts;
    public Transform[] field;
    public GameObject civs;
    NavMeshHit hitPoint;
    public GameObject P1, P2;
    public Sprite m0, m1, m2, m1Icon, m2Icon;
    public ParticleSystem fireworks;
    [HideInInspector] public GameObject[] p1Army, p2Army;
    public Text blueScore, redScore, levelText;
    public GameObject titleScreen;
    public GameObject gameOverScreen;
    public bool gameStarted;
    public bool gameOver;
    bool canRestartGame;
    public Color blueTint, redTint;
    /// <summary>
    /// Index 0 shows a P1 win, index 1 a P2 win and index 2 a draw.
    /// </summary>
    public GameObject[] winImage = new GameObject[3];

    [System.Serializable]
    public class Setups
    {
        public float duration;
        public int amount;
    }
    /// <summary>
    /// Each entry is one level: amount civilians are spawned at its start, then duration seconds
    /// run on the timer.
    /// </summary>
    public Setups[] levelDesign;
    float timer;
    public Image timerBar;
    int level;
    float offset = 1;
    float waitForTitleScreen = 0.5f;

    public static GM instance;
    private void Awake()
    {
        // Set in Awake, before any Start runs, so other scripts can use GM.instance during their
        // own Start.
        instance = this;
    }

    private void Start()
    {
        gameOverScreen.SetActive(false);
        blueScore.text = redScore.text = "0";
    }


    void StartGame()
    {
        gameStarted = true;
        titleScreen.GetComponent<Animator>().SetTrigger("startGame");
        StartCoroutine("LevelSequence");
    }
    void Update()
    {
        // H spawns 4 to 9 civilians at any time, because the int form of Random.Range excludes its
        // maximum.
        if (Input.GetKeyDown(KeyCode.H))
            Spawn(Random.Range(4, 10));

        if (!gameStarted)
        {
            if (Input.GetButtonDown("Cast_p1") || Input.GetButtonDown("Cast_p2"))
                StartGame();
        }
        if (canRestartGame)
        {
            if (Input.GetButtonDown("Cast_p1") || Input.GetButtonDown("Cast_p2"))
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }
        }
    }
    public void UpdateArmy()
    {
        if (!gameOver)
        {
            p1Army = GameObject.FindGameObjectsWithTag("Army1");
            p2Army = GameObject.FindGameObjectsWithTag("Army2");
            blueScore.text = p1Army.Length + "/180";
            redScore.text = p2Army.Length + "/180";
        }
        // Example: 181 members in Army1 end the game, but 180 do not, because the test is strictly
        // greater.
        if (p1Army.Length > 180)
        {
            GameOver();
        }
        else if(p2Army.Length > 180)
        {
            GameOver();
        }
    }
    void Spawn(int howMany)
    {
        int rand = Random.Range(0, 4);
        for (int i = 0; i < howMany; i++)
        {
            //random within spawn area
            rand = Random.Range(0, 4);
            // The offset lies up to 3 units from the spawn point on the XZ plane.
            Vector2 randPos = Random.insideUnitCircle * 3;  //random within radius
            Vector3 spawnStart = spawnPts[rand].position + new Vector3(randPos.x, 0, randPos.y);

            GameObject civ = Instantiate(civs, spawnStart, Quaternion.identity);


            //enter field somewhere within bounds div 2
            float xBounds = field[rand].localScale.x / 2;
            float zBounds = field[rand].localScale.z / 2;
            float randXComponent = Random.Range(-xBounds, xBounds);
            float randZComponent = Random.Range(-zBounds, zBounds);
            
            Vector3 randomPoint = field[rand].position + new Vector3(randXComponent, 0, randZComponent);

            // Starts EnterField by name on the civilian's Wandering component, passing the target
            // point.
            civ.GetComponent<Wandering>().StartCoroutine("EnterField", randomPoint);
        }
    }

    IEnumerator LevelSequence()
    {
        yield return new WaitForSeconds(waitForTitleScreen);

        level = 0;

        for (int i = 0; i < levelDesign.Length; i++)
        {
            //sequence
            levelText.text = (level + 1) + "/6";
            Spawn(levelDesign[level].amount);
            timer = 0;
            // The next level begins only after this one's duration has elapsed, whatever the army
            // counts are.
            while (timer < levelDesign[level].duration)
            {
                timer += Time.deltaTime;
                timerBar.fillAmount = timer / levelDesign[level].duration;

                // The hue falls from 0.25 to 0 as the level runs; halfway through, the remap gives
                // 0.125.
                timerBar.color = changeColorBar(Remap(timer, 0, levelDesign[level].duration, 0.25f, 0f));
                yield return null;
            }
            level++;
        }
    }

    void GameOver()
    {
        gameOver = true;
        gameOverScreen.SetActive(true);
        gameOverScreen.GetComponent<Animator>().SetTrigger("gameOver");
        // Example: 181 against 181 shows the draw image, while 181 against 120 shows winImage[0].
        if(p1Army.Length == p2Army.Length)
        {
            winImage[0].SetActive(false);
            winImage[1].SetActive(false);
            winImage[2].SetActive(true);
        }
        else
        {
            if (p1Army.Length > p2Army.Length)
            {
                winImage[0].SetActive(true);
                winImage[1].SetActive(false);
                winImage[2].SetActive(false);
            }
            else
            {
                winImage[1].SetActive(true);
                winImage[0].SetActive(false);
                winImage[2].SetActive(false);
            }
        }
        StartCoroutine(waitForRestart());
    }
    IEnumerator waitForRestart()
    {
        // Restart input is ignored for three seconds after the game ends.
        yield return new WaitForSeconds(3);
        canRestartGame = true;
    }
    Color changeColorBar(float newHue)
    {
        HSBColor temp = new HSBColor(timerBar.color);
        temp.h = newHue;

        return temp.ToColor();
    }
    /// <summary>
    /// Clamps value into the source range, then maps it linearly; the destination may run
    /// backwards, and equal source bounds yield NaN.
    /// </summary>
    public static float Remap(float value, float sourceMin, float sourceMax, float destMin, float destMax)
    {
        //Clamp
        if (value < sourceMin)
            value = sourceMin;
        if (value > sourceMax)
            value = sourceMax;

        //Do the remap
        return ((value - sourceMin) * (destMax - destMin)) /
                    (sourceMax - sourceMin) + destMin;
    }

}
