/*
 * Publishes itself as a static instance that holds two particle systems for other scripts to
 * reach.
 */
using UnityEngine;

public class PlayerParticles : MonoBehaviour
{
    public static PlayerParticles instance;

    public ParticleSystem midParticles;
    public ParticleSystem fastParticles;

    void Awake()
    {
        instance = this;
    }
}
