/*
 * Serialized timing, movement and colour settings for a floating text; the internal target,
 * position and text are runtime-only and not serialized by Unity.
 */
using System;
using UnityEngine;

[Serializable]
public class FloatingTextData
{
    public float textDelay;
    public Vector3 textMovementPerSecond;
    public Color textColor;
    public bool skipScaleCurve;
    public float timeToStayActiveFor;
    public bool usePosAsScreenCords;
    internal Vector3 positionToSet;
    internal Transform transformToFollow;
    internal string textToSet;
}
