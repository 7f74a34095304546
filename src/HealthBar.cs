/*
 * Draws a two-sided meter from one health value between -100 (full blue) and 100 (full red). The
 * blue scale grows as health falls below zero, and the red scale grows as it rises above zero.
 * Each increase method clamps at its end and marks that color as the current type. Pushing the
 * other way resets the type to none.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour {

    public float health;
    bool referencesReady = false;
    int currentType = 0; //0=none, 1=blue, 2=red

    Transform[] barScales = new Transform[2];

    void Awake()
    {
        SetupReferences();
    }

    void SetupReferences()
    {
        // Both child transforms must exist under these names, and they start at zero width until
        // the first SetHealth.
        barScales[0] = transform.FindChild("Blue Bar Scale");
        barScales[1] = transform.FindChild("Red Bar Scale");
        barScales[0].transform.localScale = new Vector3(0, 1, 1);
        barScales[1].transform.localScale = new Vector3(0, 1, 1);
        referencesReady = true;
    }

    void Start()
    {
        SetHealth();
    }

    void Update()
    {
    }

    public int GetCurrentType()
    {
        return currentType;
    }

    public bool IsHealthBarFull()
    {
        if (health <= -100 || health >= 100)
            return true;
        return false;
    }


    public void IncreaseBlueHealth(float value)
    {
        if (currentType == 2)
            currentType = 0;

        // Blue fills by lowering health: adding 30 at -80 gives -110, which is clamped to -100 and
        // sets type 1.
        health -= value;
        if (health <= -100)
        {
            health = -100;
            currentType = 1; //blue
        }
        SetHealth();
    }

    public void IncreaseRedHealth(float value)
    {
        if (currentType == 1)
            currentType = 0;

        health += value;
        if (health >= 100)
        {
            health = 100;
            currentType = 2; //red
        }
        SetHealth();
    }

    void SetHealth()
    {
        // Example: health -50 gives blue 0.5 and red 0, while health 40 gives blue 0 and red 0.4.
        float blueHealth = Remap(health, -100, 0, 1, 0);
        float redHealth = Remap(health, 0, 100, 0, 1);

        barScales[0].transform.localScale = new Vector3(blueHealth, 1, 1);
        barScales[1].transform.localScale = new Vector3(redHealth, 1, 1);
    }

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
