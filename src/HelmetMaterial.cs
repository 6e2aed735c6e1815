using UnityEngine;

public class HelmetMaterial : MonoBehaviour {

    Material mat;
    float time;
	// Use this for initialization
	void Start () {
        mat = gameObject.GetComponent<Renderer>().material;
	}
    /// <summary>
    /// The material is fetched again here because OnEnable runs before Start, and the outline
    /// restarts from zero each time.
    /// </summary>
    void OnEnable()
    {
        mat = gameObject.GetComponent<Renderer>().material;
        mat.SetFloat("_Outline", 0.0f);
        time = 0;
    }
	
	// Update is called once per frame
	void Update () {
        time += Time.deltaTime;
        // Outline pulses between 0 and 1 as 0.5 + sin(10t)/2, about 1.6 pulses per second.
        mat.SetFloat("_Outline", 0.5f + (Mathf.Sin(time * 10)) / 2);
	}
}
