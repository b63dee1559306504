using UnityEngine;

/// <summary>
/// Builds soft bodies out of bones: a collider and a rigidbody on each bone, springs between them.
/// Init keeps the settings for the AddCollider and AddSpring calls after it.
/// </summary>
public static class Softbody
{
    public enum ColliderShape
    {
        Box,
        Sphere
    }

    private static ColliderShape shape;
    private static float colliderSize;
    private static float rigidbodyMass;
    private static float spring;
    private static float damper;
    private static RigidbodyConstraints constraints;
    private static LineRenderer prefabLine;
    private static bool viewLines;

    public static void Init(ColliderShape shape, float colliderSize, float rigidbodyMass, float spring, float damper, RigidbodyConstraints constraints, LineRenderer prefabLine, bool viewLines)
    {
        Softbody.shape = shape;
        Softbody.colliderSize = colliderSize;
        Softbody.rigidbodyMass = rigidbodyMass;
        Softbody.spring = spring;
        Softbody.damper = damper;
        Softbody.constraints = constraints;
        Softbody.prefabLine = prefabLine;
        Softbody.viewLines = viewLines;
    }

    public static Rigidbody AddCollider(ref GameObject bone)
    {
        if (shape == ColliderShape.Box)
        {
            bone.AddComponent<BoxCollider>().size = Vector3.one * colliderSize;
        }
        else
        {
            bone.AddComponent<SphereCollider>().radius = colliderSize;
        }

        var body = bone.AddComponent<Rigidbody>();
        body.mass = rigidbodyMass;
        body.constraints = constraints;
        return body;
    }

    public static SpringJoint AddSpring(ref GameObject bone, ref GameObject connectedBone)
    {
        var joint = bone.AddComponent<SpringJoint>();
        joint.connectedBody = connectedBone.GetComponent<Rigidbody>();
        joint.spring = spring;
        joint.damper = damper;

        if (viewLines && prefabLine != null)
        {
            var line = Object.Instantiate(prefabLine);
            line.transform.parent = bone.transform;
            var follower = line.gameObject.AddComponent<SpringLine>();
            follower.from = bone.transform;
            follower.to = connectedBone.transform;
        }
        return joint;
    }

    /// <summary>
    /// Keeps the two ends of a spring's line on its two bones.
    /// </summary>
    public class SpringLine : MonoBehaviour
    {
        public Transform from;
        public Transform to;

        private void Update()
        {
            var line = GetComponent<LineRenderer>();
            line.SetPosition(0, from.position);
            line.SetPosition(1, to.position);
        }
    }
}
