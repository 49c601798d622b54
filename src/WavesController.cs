/*
 * Destroys this object after its child particle system's duration plus start lifetime.
 */
using UnityEngine;
public class WavesController : MonoBehaviour
{
    void Awake()
    {
        var part = GetComponentInChildren<ParticleSystem>();

        Destroy(this.gameObject, part.main.duration + part.main.startLifetimeMultiplier);
    }
}
