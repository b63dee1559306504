/*
 * A pooled vegetoid that is picked up and thrown. Awake hooks the PhysicsFollower's PickedUp and
 * Thrown events, which drive CurrentState. While it is in hand, a looping yell from a random clip
 * starts after a short delay. A weak throw frees it in place. A strong throw launches a separate
 * soft-body copy, which is destroyed after TimeToDissolve, and then returns this object to the
 * pool. It registers with GameFlowManager when pool settings are applied and unregisters on
 * return.
 */
using System.Collections.Generic;
using UnityEngine;

public class Vegetoid : PooledObject
{
    public VegetoidType type;

    public PoolPrefab SoftBodyPrefab;
    public bool UseSeparatedMesh = true;
    public float ThrowForceMultiplier = 20;
    public float TimeToDissolve = 10f;
    public float SuccessfulThrowThreshold = 0.3f;
    public Vegetoid() { }

    public PhysicsFollower PhysicsFollower;
    public Rigidbody MainRigidBody;
    public Collider MainCollider;
    public PhysicsFollower ModelFollower;
    public VegetoidState CurrentState;
    public List<Rigidbody> JointBodies;
    public AudioSource YellingSource;
    public SoundEffectBankData YellingClips;
    public AnimationCurve DissolveCurve;
    public List<Renderer> renderersToDissolveFor;
    private float timeSincePickup = 0f;
    private bool RigidbodiesOn = false;
    private bool soundStarted = false;

    private void Awake()
    {
        // Handlers are attached once here, so all later pickup and throw state changes come
        // through them.
        PhysicsFollower.PickedUp += PickedUp;
        PhysicsFollower.Thrown += Thrown;
        foreach (var joint in JointBodies)
        {
            joint.isKinematic = true;
        }
    }

    private void Update()
    {
        if (CurrentState == VegetoidState.InHand)
        {
            timeSincePickup += Time.deltaTime;
            // The yell starts 0.2 s after pickup; soundStarted stops it from restarting every
            // frame, and PickedUp resets both values.
            if (timeSincePickup > 0.2f && !soundStarted) 
            {
                var randomClip = YellingClips.GetRandomSoundEffect();
                YellingSource.clip = randomClip.clipToPlay;
                YellingSource.volume = randomClip.effectVolume;
                YellingSource.loop = true;
                YellingSource.Play();
                soundStarted = true;
            }
        }

    }

    /// <summary>
    /// Registers after base setup; ReturnPooledObjectBackToPool undoes this with
    /// UnregisterVegetoid.
    /// </summary>
    public override void SetPoolSettings(PoolObjectSettings setPoolObjectSettings)
    {
        base.SetPoolSettings(setPoolObjectSettings);
        Singleton<GameFlowManager>.Instance.RegisterNewVegetoid(this);

    }

    public override void ReturnPooledObjectBackToPool()
    {
        base.ReturnPooledObjectBackToPool();
        Singleton<GameFlowManager>.Instance.UnregisterVegetoid(this);
        // Restores the idle setup: follower on, body kinematic, collider off, every joint
        // kinematic and the model reparented under this object.
        CurrentState = VegetoidState.Free;
        PhysicsFollower.enabled = true;
        MainRigidBody.isKinematic = true;
        MainCollider.enabled = false;
        foreach (var joint in JointBodies)
        {
            joint.isKinematic = true;
        }
        ModelFollower.transform.parent = this.transform;
        YellingSource?.Stop();
    }

    private void PickedUp()
    {
        CurrentState = VegetoidState.InHand;
        timeSincePickup = 0f;
        soundStarted = false;
        Singleton<GameFlowManager>.Instance.Pickup();
        SoundEffectManager.instance.PlaySoundEffectBank("Grunt");
       
    }

    /// <summary>
    /// With the default threshold of 0.3, a power of 0.2 frees the vegetoid in place, while 0.5
    /// launches a soft body.
    /// </summary>
    private void Thrown(float power)
    {
        // Detaches the model follower and snaps the model back to this object's origin before
        // either throw path runs.
        if (UseSeparatedMesh)
        {
            ModelFollower.LetGo();

            ModelFollower.transform.parent = this.transform;
            ModelFollower.transform.localPosition = Vector3.zero;
            ModelFollower.transform.localRotation = Quaternion.identity;
        }

        // Weak throw: the collider turns on, the follower throws normally and the yell stops
        // looping.
        if (power < SuccessfulThrowThreshold)
        {
            MainCollider.enabled = true;

            PhysicsFollower.Throw();
            foreach (var joint in JointBodies)
            {
                joint.isKinematic = true;
            }
            CurrentState = VegetoidState.Free;
            YellingSource.loop = false;
            return;
        }

        // Strong throw: the collider stays off, and TossMe ends by returning this object to the
        // pool.
        MainCollider.enabled = false;
        CurrentState = VegetoidState.Thrown;
        TossMe(PhysicsFollower.GetThrowVector);
        YellingSource.loop = false;

    }

    public void TossMe(Vector3 throwVelocity)
    {
        PhysicsFollower.enabled = false;
        MainCollider.enabled = false;

        // For example, a throw vector of (0,1,2) with the default multiplier of 20 gives a force
        // of (0,20,40) on each soft body.
        var fullVelocity = throwVelocity * ThrowForceMultiplier;

        // The soft body is instantiated directly, not taken from the pool, and is placed at the
        // model's current pose.
        var go = Instantiate(SoftBodyPrefab.prefab, ModelFollower.transform.position, ModelFollower.transform.rotation);
        var softBody = go.GetComponent<VegetoidSoftBody>();
        softBody.CreateSoftbody();

        // defaultBodies are handed over to physics, but the force is applied to myBodies.
        foreach (var body in softBody.defaultBodies)
        {
            body.isKinematic = false;
            body.useGravity = true;
        }

        foreach (var body in softBody.myBodies)
        {
            body.AddForce(fullVelocity);
        }

        Destroy(go, TimeToDissolve);

        MainRigidBody.isKinematic = true;

        // Called last, so the pool reset runs only after the soft body has been launched.
        ReturnPooledObjectBackToPool();
    }
}
