/*
 * Drives a civilian's sprite Animator from its NavMeshAgent: squared speed feeds "move" each
 * physics step, and Attack raises "attack" for two seconds, only when the Wandering owner is
 * nonzero.
 */
using UnityEngine;

public class AnimMaster : MonoBehaviour {

    UnityEngine.AI.NavMeshAgent agent;
    Animator animCiv;
    Wandering wander;

    void Start ()
    {
        agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        animCiv = transform.Find("Sprite").GetComponent<Animator>();

        wander = GetComponent<Wandering>();
    }

    void FixedUpdate ()
    {
        animCiv.SetFloat("move", agent.velocity.sqrMagnitude);
    }

    public void Attack()
    {
        if( wander.owner != 0 )
        {
            animCiv.SetBool("attack", true);
            // StopAttack is looked up by name through Invoke, so renaming it silently breaks the
            // reset.
            Invoke("StopAttack", 2f);
        }
        
    }

    public void StopAttack()
    {
        if (wander.owner != 0)
        {
            animCiv.SetBool("attack", false);
        }
    }
}
