/*
 * Disable deactivates the GameObject this component is attached to.
 */
using UnityEngine;

public class MissionTaskComplete : MonoBehaviour {

    public void Disable()
    {
        gameObject.SetActive(false);
    }
}
