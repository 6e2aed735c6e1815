/*
 * Switches exhaust emission on after an idle period and off after an exhaust period, with each
 * next period drawn from a fixed table. With doubleSilencer, the BlackSmoke child is switched in
 * step.
 */
using UnityEngine;

public class ScooterExust : MonoBehaviour {
    private float currentTime=0;
    private bool exustDone;
    private int[] exustValues={5,3,7,4,6};
    private int[] idleValues = { 10,14, 16, 8, 12 };
    private int exustTime = 5;
    private int idleTime = 5;
    private Transform child;
    public bool doubleSilencer;
	// Use this for initialization
	void OnEnable () {
        // OnEnable restarts with a 5-second exhaust length and a zeroed timer, but idleTime keeps
        // the last value drawn.
        exustTime = 5;
        currentTime = 0;
        exustDone = false;
        if (doubleSilencer)
        child = transform.FindChild("BlackSmoke");
	}
	
	// Update is called once per frame
	void Update () {
        currentTime += Time.deltaTime;
        if (currentTime > idleTime && exustDone == false)
        {
            exustDone = true;
            currentTime = 0;
            // The next idle length is drawn as the burst starts; integer Random.Range excludes its
            // upper bound, so each of the five entries can be drawn.
            idleTime = idleValues[Random.Range(0, idleValues.Length)];
            transform.GetComponent<ParticleSystem>().enableEmission = true;
            if (doubleSilencer)
            {
                child.GetComponent<ParticleSystem>().enableEmission = true;
            }
        }

        if (currentTime > exustTime && exustDone == true)
        {
            exustDone = false;
            currentTime = 0;
            exustTime = exustValues[Random.Range(0, exustValues.Length)];
            transform.GetComponent<ParticleSystem>().enableEmission = false;
            if (doubleSilencer)
            {
                child.GetComponent<ParticleSystem>().enableEmission = false;
            }
        }
	}
}
