/*
 * Each LateUpdate advances a timer and sets the attached particle system's start colour to a, b or
 * c by 0.15 s band. The timer restarts after 0.45 s, so the colours repeat.
 */
using UnityEngine;

public class ChangeColorExust : MonoBehaviour
{

    ParticleSystem ps;
    Color psColor;
    public Color a;

    public Color b;

    public Color c;

    public Color d;

    public Color e;

    float time = 0;
    public float timeAngle;
    public float velocity;
    void Start()
    {
        ps = GetComponent<ParticleSystem>();
        velocity = 35;
    }

    void LateUpdate()
    {
        time += Time.deltaTime;
      
      

        if (time > 0 && time <= 0.15) { psColor = a; }
        else if (time > 0.15 && time <= 0.3) { psColor = b; }
        else if (time > 0.3 && time <= 0.45) { psColor = c; }



        else time = 0;
        ps.startColor = psColor;

    }
}
