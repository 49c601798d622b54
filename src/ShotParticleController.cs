/*
 * Detaches the particle object, stops emitting, and destroys it after the start-lifetime delay.
 */
using UnityEngine;
public class ShotParticleController : MonoBehaviour
{
    public void DestroyParticles()
    {
        transform.SetParent(null);
        var part = GetComponent<ParticleSystem>();
        part.Stop();
        Destroy(this.gameObject, part.main.startLifetimeMultiplier);
    }
}
