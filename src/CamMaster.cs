/*
 * Sits on the scene's camera as a singleton. CamShake moves the camera by small random offsets
 * around where it stands for the given seconds, then puts it back where it was; shakes that
 * overlap share one resting place.
 */
using System.Collections;
using UnityEngine;

public class CamMaster : MonoBehaviour {

    public static CamMaster instance;
    float shakeSize = 0.2f;
    int shakes;
    Vector3 restPosition;

    private void Awake()
    {
        instance = this;
    }

    IEnumerator CamShake(float duration)
    {
        if (shakes++ == 0)
            restPosition = transform.localPosition;

        for (float time = 0; time < duration; time += Time.deltaTime)
        {
            Vector2 offset = Random.insideUnitCircle * shakeSize;
            transform.localPosition = restPosition + new Vector3(offset.x, offset.y, 0);
            yield return null;
        }

        if (--shakes == 0)
            transform.localPosition = restPosition;
    }
}
