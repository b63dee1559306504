/*
 * Drives a Rigidbody toward a target transform by setting its velocities each physics step, while
 * a second coroutine samples how far the target moves. Follow starts both coroutines for a new
 * target. LetGo stops them, restores gravity and reports the averaged step length. Throw stops
 * them and applies a force along the current velocity, scaled by a curve of that averaged step
 * length. Each entry point first stops all three coroutines, so at most one of each runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class PhysicsFollower : MonoBehaviour
{
    [SerializeField][Range(0f,1f)] private float positionStrength = 1;
    [SerializeField][Range(0f, 1f)] private float rotationStrength = 1;
    [SerializeField] private float hardness = 100f;

    [Space]
    [SerializeField] private float forceMultiplier = 100f;
    [SerializeField] private float averageCalculationRate = 0.1f;
    [SerializeField] private int maxPositionDeltas = 10;
    [SerializeField] private AnimationCurve forceResponseCurve;

    [Space]
    [SerializeField][ReadOnly] private Vector3 averagePositionDelta;
    [SerializeField][ReadOnly] private float averagePositionDeltaMagnitude;

    private List<Vector3> positionDeltas = new List<Vector3>();

    private Rigidbody rb;
    private Transform target;
    private Coroutine followRoutine;
    private Coroutine throwRoutine;
    private Coroutine averageRoutine;

    private Vector3 lastPosition;

    /// <summary>
    /// The result is the current velocity direction × forceMultiplier × the curve value at the
    /// averaged step length. For example, a multiplier of 100 and a curve value of 0.5 give a
    /// vector of length 50.
    /// </summary>
    public Vector3 GetThrowVector => rb.velocity.normalized * forceMultiplier * forceResponseCurve.Evaluate(averagePositionDeltaMagnitude);

    public System.Action PickedUp; 
    public System.Action<float> Thrown; //magnitude thrown as a parameter 
    

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        // This is raised above Unity's default cap so fast target rotations can be matched.
        rb.maxAngularVelocity = 30f;
    }

    public void Follow(Transform newFollowTarget)
    {
        target = newFollowTarget;

        StopFollowRoutine();
        StopThrowRoutine();
        StopAverageRoutine();

        // Both coroutines stop at once if target is null, so target is set before they start.
        averageRoutine = StartCoroutine(AverageRoutine());

        followRoutine = StartCoroutine(FollowRoutine());

        PickedUp?.Invoke();
    }

    public void LetGo()
    {
        StopFollowRoutine();
        StopThrowRoutine();
        StopAverageRoutine();
        rb.useGravity = true;

        Thrown?.Invoke(averagePositionDeltaMagnitude);
    }

    public void Throw()
    {
        StopFollowRoutine();
        StopThrowRoutine();
        StopAverageRoutine();

        throwRoutine = StartCoroutine(ThrowRoutine());
    }

    private IEnumerator FollowRoutine()
    {
        if (target == null)
            yield break;

        rb.useGravity = false;
        rb.isKinematic = false;

        while (true)
        {
            //position
            Vector3 positionDelta = target.position - transform.position;
            // This is the velocity that would close the gap in one physics step, scaled by
            // positionStrength to the power 90·dt. With dt 0.02 and a strength of 0.5, the factor
            // is 0.5^1.8 ≈ 0.29; a strength of 1 keeps the full velocity.
            Vector3 targetVelocity = (1f / Time.fixedDeltaTime) * positionDelta * Mathf.Pow(positionStrength, 90 * Time.fixedDeltaTime);

            // Vector3.Lerp clamps hardness·dt to 1, so with the defaults (100 × 0.02 = 2) the
            // velocity is set straight to the target.
            rb.velocity = Vector3.Lerp(rb.velocity, targetVelocity, hardness * Time.fixedDeltaTime);

            //rotation
            Quaternion rotationDelta = target.rotation * Quaternion.Inverse(transform.rotation);
            rotationDelta.ToAngleAxis(out float angle, out Vector3 axis);

            // ToAngleAxis gives 0–360 degrees. Mapping values above 180 to negative turns the
            // short way; for example, 270 becomes -90.
            if (angle > 180)
                angle -= 360;

            // At zero angle the axis is meaningless, so angular velocity goes toward zero.
            if (angle != 0)
            {
                Vector3 targetAngularVelocity = (1f / Time.fixedDeltaTime) * angle * axis * Mathf.Deg2Rad * Mathf.Pow(rotationStrength, 90 * Time.fixedDeltaTime);
                rb.angularVelocity = Vector3.Lerp(rb.angularVelocity, targetAngularVelocity, hardness * Time.fixedDeltaTime);
            }
            else
            {
                rb.angularVelocity = Vector3.Lerp(rb.angularVelocity, Vector3.zero, hardness * Time.fixedDeltaTime);
            }

            yield return new WaitForFixedUpdate();
        }
    }

    private IEnumerator ThrowRoutine()
    {
        if (target == null)
            yield break;

        rb.isKinematic = false;
        rb.useGravity = true;
        
        // Clearing target ends following. Another Throw before a new Follow stops at the null
        // check and adds no force.
        target = null;
        var finalForceVelo =forceMultiplier * forceResponseCurve.Evaluate(averagePositionDeltaMagnitude);
        Debug.Log($"Force Multiplier: {finalForceVelo}");
        Debug.Log($"delta magnitude: {averagePositionDeltaMagnitude}");
        Debug.DrawRay(transform.position, rb.velocity.normalized, Color.red, 5);
        // Uses the averaged step length from the last sample taken before the averaging coroutine
        // was stopped.
        rb.AddForce(GetThrowVector);

        while (true)
        {
            yield return new WaitForFixedUpdate();
        }
    }

    private void StopFollowRoutine()
    {
        if (followRoutine != null)
        {
            StopCoroutine(followRoutine);
            followRoutine = null;
        }
    }

    private void StopThrowRoutine()
    {
        if (throwRoutine != null)
        {
            StopCoroutine(throwRoutine);
            throwRoutine = null;
        }
    }

    private void StopAverageRoutine()
    {
        if (averageRoutine != null)
        {
            StopCoroutine(averageRoutine);
            averageRoutine = null;
        }
    }

    private IEnumerator AverageRoutine()
    {
        if (target == null)
            yield break;

        Vector3 averageValue = Vector3.zero;

        // Sampling restarts from the target's current position, so the first delta is zero.
        positionDeltas.Clear();
        lastPosition = target.position;

        while (true)
        {
            // Sliding window of at most maxPositionDeltas samples, with the newest at index 0.
            if (positionDeltas.Count < maxPositionDeltas)
            {
                positionDeltas.Insert(0, target.position - lastPosition);
            }
            else
            {
                positionDeltas.Insert(0, (target.position - lastPosition));
                // Dropping the oldest sample keeps the average over about maxPositionDeltas ×
                // averageCalculationRate seconds, for example 10 × 0.1 = 1 s.
                positionDeltas.RemoveAt(positionDeltas.Count - 1);
            }

            lastPosition = target.position;

            averageValue = Vector3.zero;

            foreach (var vector in positionDeltas)
            {
                averageValue += vector;
            }

            // This is the mean displacement per sample, not per second, so changing
            // averageCalculationRate changes its scale.
            averagePositionDelta = averageValue / positionDeltas.Count;
            averagePositionDeltaMagnitude = averagePositionDelta.magnitude;

            yield return new WaitForSeconds(averageCalculationRate);
        }
    }
}
