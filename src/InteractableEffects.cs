/*
 * Plays an impact effect once per enable. While enabled, it listens to the start event of each
 * listed CollisionEvents. The first hit spawns pooled particles at the contact point, facing along
 * its normal and returned to the pool after particleLifetime, then raises onEffectActivation.
 * Disabling removes the listeners and rearms the effect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class InteractableEffects : MonoBehaviour
{
    [SerializeField] private PoolPrefab impactParticlesPrefab;
    [SerializeField] private float particleLifetime = 100f;
    [SerializeField] private List<CollisionEvents> effectActivators;
    [SerializeField] private UnityEvent onEffectActivation;

    private bool effectsPlayed;

    private void OnEnable()
    {
        foreach (var activator in effectActivators)
        {
            activator.OnCollisionStart.AddListener(OnEffectActivatorCollisionStart);
        }
    }

    private void OnDisable()
    {
        foreach (var activator in effectActivators)
        {
            activator.OnCollisionStart.RemoveListener(OnEffectActivatorCollisionStart);
        }

        // Clearing the flag here lets an object that is enabled again, for example from a pool,
        // play its effect once more.
        effectsPlayed = false;
    }

    private void OnEffectActivatorCollisionStart(ContactPoint contactPoint)
    {
        //effects are played only once per activation
        if (effectsPlayed)
        {
            return;
        }

        effectsPlayed = true;

        PoolManager.Instance.GetPooledObjectScript(impactParticlesPrefab.identifier, new PoolObjectSettings()
        {
            positionToSet = contactPoint.point,
            rotationToSet = Quaternion.LookRotation(contactPoint.normal),
            timeBeforeReturningToPool = particleLifetime,
        });

        onEffectActivation.Invoke();
    }
}
