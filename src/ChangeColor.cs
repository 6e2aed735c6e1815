/*
 * Drives the attached particle system each frame. Live particles get a sideways sine-wave velocity
 * plus a constant forward speed. The emitter's start colour steps through a, b and c in a
 * repeating cycle of about 0.45 s.
 */
using UnityEngine;

public class ChangeColor : MonoBehaviour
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
        // Start overwrites any inspector value of velocity with 35.
        velocity = 35;
    }

    void LateUpdate()
    {
        time += Time.deltaTime;
        timeAngle += Time.deltaTime;
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ps.particleCount];
        int amt = ps.GetParticles(particles);
        for (int i = 0; i < amt; i++)
        {
            // Once timeAngle passes 1, no particle is changed this frame, and the reset below
            // restarts the wave from 0.
            if (timeAngle>1)
            {
                break;
            }

            // x swings ±9 twice per unit of timeAngle; e.g. timeAngle 0.125 gives sin(π/2)·9 = 9,
            // while z is the forward speed.
            particles[i].velocity = new Vector3(Mathf.Sin(2 * Mathf.PI * timeAngle * 2) * 9, 0, velocity);

        }
        if (timeAngle > 1)
        {
            timeAngle = 0;
        }
        ps.SetParticles(particles, amt);

        // Each 0.15 s band picks one colour. Past 0.45 the timer resets to 0, and psColor keeps
        // its previous value for that frame.
        if (time > 0 && time <= 0.15) { psColor = a; }
        else if (time > 0.15 && time <= 0.3) { psColor = b; }
        else if (time > 0.3 && time <= 0.45) { psColor = c; }

       
        
        else time = 0;
        ps.startColor = psColor;

    }
}
