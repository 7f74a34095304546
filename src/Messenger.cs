/*
 * Public methods that switch the assigned parti object on or off.
 */
using UnityEngine;

public class Messenger : MonoBehaviour {

    public GameObject parti;

    public void ShowParti()
    {
        parti.SetActive(true);
    }

    public void HideParti()
    {
        parti.SetActive(false);
    }

}
