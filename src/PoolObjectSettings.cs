/*
 * Per-spawn settings for a pooled object: placement, parent, optional rigidbody force (Impulse by
 * default), timings, a name and an activation callback. Every field is internal, so Unity's
 * serializer skips them despite [Serializable].
 */
using System;
using UnityEngine;

[Serializable]
public class PoolObjectSettings
{
    internal Action actionToCallWhenActivated;
    internal float appearanceTime;
    internal ForceMode forceModeToSend = ForceMode.Impulse;
    internal GameObject parentToSet;
    internal Vector3 positionToSet;
    internal Vector3 rigidbodyForceToSet;
    internal Quaternion rotationToSet;
    internal bool setLocalPositionAndRotation;
    internal bool setRigidBodyForce;
    internal float startTime;
    internal float timeBeforeReturningToPool;
    internal string objectName = string.Empty;
}
