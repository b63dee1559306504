/*
 * Turns a held vegetoid into a thrown soft body. TossMe disables the follower, builds the soft
 * body, pushes each of its bodies with the scaled velocity, and makes the main Rigidbody
 * kinematic. ResetSettings re-enables following for pool reuse.
 */
using UnityEngine;

public class VegetoidThrowable : MonoBehaviour, IPooledResettable
{
    public VegetoidSoftBody softBodyScript;
    public PhysicsFollower follower;
    public new Rigidbody rigidbody;

    public float ThrowForceMultiplier = 20f;
    public void TossMe(Vector3 throwVelocity)
    {
        follower.enabled = false;
        // For example, a velocity of (1, 2, 0) with the default multiplier of 20 gives a force of
        // (20, 40, 0) on each body.
        Vector3 finalVelocity = throwVelocity * ThrowForceMultiplier;
        softBodyScript.CreateSoftbody();

        foreach (var body in softBodyScript.myBodies)
        {
            body.AddForce(finalVelocity);
        }

        rigidbody.isKinematic = true;
    }

    public void ResetSettings()
    {
        follower.enabled = true;
        rigidbody.isKinematic = true;
    }
}
