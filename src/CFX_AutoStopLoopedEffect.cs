/*
 * Counts down effectDuration seconds after each enable, then stops the particle system with its
 * children and disables any CFX_Demo_Translate on the same object; a later re-enable restarts the
 * countdown.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
	public float effectDuration = 2.5f; //Life time of the effect
	private float delay;

	void OnEnable()
	{
		delay = effectDuration;
	}

	void Update()
	{
		if (delay > 0)
		{
			delay -= Time.deltaTime;
			if (delay <= 0)
			{ 
				GetComponent<ParticleSystem>().Stop(true);

				CFX_Demo_Translate translation = gameObject.GetComponent<CFX_Demo_Translate>();
				if(translation != null)
				{
					translation.enabled = false;
				}
			}
		}
	}

}
