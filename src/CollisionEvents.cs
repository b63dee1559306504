/*
 * Turns physics collisions into inspector-wired events. A hit whose impulse reaches the threshold
 * raises the start event with its first contact point. Every collision exit raises the end event,
 * whatever the impulse.
 */
using UnityEngine;
using UnityEngine.Events;

public class CollisionEvents : MonoBehaviour
{
    [SerializeField] private UnityEvent<ContactPoint> onCollisionStart;
    [SerializeField] private UnityEvent onCollisionEnd;
    [SerializeField] private float collisionImpulseThreshold = 10f;

    public UnityEvent<ContactPoint> OnCollisionStart => onCollisionStart;
    public UnityEvent OnCollisionEnd => onCollisionEnd;

    private void OnCollisionEnter(Collision collision)
    {
        Debug.Log("Collision impulse: " + collision.impulse.magnitude);

        //ignore soft touches
        if (collision.impulse.magnitude < collisionImpulseThreshold)
        {
            return;
        }

        // Only the first contact is reported. For example, with a threshold of 10, an impulse of
        // magnitude 12 is passed on and one of 8 returns early.
        ContactPoint contact = collision.GetContact(0);
        onCollisionStart.Invoke(contact);
    }

    private void OnCollisionExit(Collision collision)
    {
        onCollisionEnd.Invoke();
    }
}
