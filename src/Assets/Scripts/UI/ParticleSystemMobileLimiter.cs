/*
 * Scales every active ParticleSystem on this object and its children once, in Start, by
 * howManyPercentStayOnMobile. Both the emission rate and the particle cap shrink; for example, a
 * cap of 1000 becomes 800 at 0.8. No platform check is made, and because Start runs once per
 * component the scaling is not compounded.
 */
using UnityEngine;

public class ParticleSystemMobileLimiter : MonoBehaviour {
    [SerializeField] [Range(0f, 1f)] float howManyPercentStayOnMobile = 0.8f;

    void Start() {
        ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particleSystems.Length; i++)
        {
            // Uzyskujemy moduły
            var emissionModule = particleSystems[i].emission;
            var mainModule = particleSystems[i].main;

            // Ustawiamy nowe wartości
            emissionModule.rateOverTimeMultiplier *= howManyPercentStayOnMobile;
            mainModule.maxParticles = Mathf.RoundToInt(particleSystems[i].main.maxParticles * howManyPercentStayOnMobile);

        }
       
    }
}
