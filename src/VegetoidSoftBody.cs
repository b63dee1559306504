/*
 * Turns eight corner bones into a spring-linked soft body and restores them for reuse from a pool.
 * Awake records the local pose of the eight named bones, then of each default body. CreateSoftbody
 * keeps the Rigidbody that Softbody.AddCollider returns for each corner, links the corners with
 * sixteen springs plus any extra pairs, and plays a random yell. ResetSettings destroys those
 * springs, bodies and sphere colliders, then writes the recorded poses back in the same order.
 */
using System.Collections.Generic;
using UnityEngine;

public class VegetoidSoftBody : MonoBehaviour, IPooledResettable
{
    [Header("Bones")] 
    public GameObject FrontTopLeft;
    public GameObject FrontTopRight;
    public GameObject FrontBottomRight;
    public GameObject FrontBottomLeft;
    public GameObject BackTopLeft;
    public GameObject BackTopRight;
    public GameObject BackBottomRight;
    public GameObject BackBottomLeft;

    [Header("Spring Joint Settings")] 
    [Tooltip("Strength of spring")]
    public float Spring = 100f;
    [Tooltip("Higher the value the faster the spring oscillation stops")]
    public float Damper = 0.2f;
    
    public List<AdditionalJoint> ExtraJointsToConnect;
    
    /// <summary>
    /// Their poses are restored on reset after the corners, so their order must match what Awake
    /// recorded.
    /// </summary>
    public List<Rigidbody> defaultBodies;
    
    [Header("Other Settings")] 
    public Softbody.ColliderShape Shape;

    public float ColliderSize = 0.002f;

    public float RigidbodyMass = 1f;

    public LineRenderer PrefabLine;
    public bool ViewLines = true;

    public bool CreateBodyOnStart;

    public AudioSource YellingSource;
    public SoundEffectBankData YellingClips;
    
    public AudioSource SplatSource;
    public SoundEffectBankData SplatClips;

    /// <summary>
    /// CreateSoftbody fills these lists and ResetSettings empties them. mySprings is only appended
    /// to and never recreated here, so it must already exist.
    /// </summary>
    public List<Rigidbody> myBodies;
    public List<SpringJoint> mySprings;

    //Used for resetting bone positions back to original 
    private List<TransformState> boneLocations;

    [System.Serializable]
    public class AdditionalJoint
    {
        public GameObject PrimaryBone;
        public GameObject ConnectedBone;
    }

    private void Awake()
    {
        boneLocations = new List<TransformState>();
        //remember the initial offsets
        boneLocations.Add(new TransformState(FrontTopLeft));
        boneLocations.Add(new TransformState(FrontTopRight));
        boneLocations.Add(new TransformState(FrontBottomRight));
        boneLocations.Add(new TransformState(FrontBottomLeft));
        boneLocations.Add(new TransformState(BackTopLeft));
        boneLocations.Add(new TransformState(BackTopRight));
        boneLocations.Add(new TransformState(BackBottomRight));
        boneLocations.Add(new TransformState(BackBottomLeft));

        foreach (var bone in defaultBodies)
        {
            boneLocations.Add(new TransformState(bone.gameObject));
        }
    }

    private void Start()
    {
        if (CreateBodyOnStart)
        {
            CreateSoftbody();
        }
    }

    public void CreateSoftbody()
    {
        // Init runs first with this component's settings, ahead of every AddCollider and AddSpring
        // call below.
        Softbody.Init(Shape, ColliderSize, RigidbodyMass, Spring, Damper, RigidbodyConstraints.None, PrefabLine, ViewLines);
        myBodies = new List<Rigidbody>();
        myBodies.Add(Softbody.AddCollider(ref FrontTopLeft));
        myBodies.Add(Softbody.AddCollider(ref FrontTopRight));
        myBodies.Add(Softbody.AddCollider(ref FrontBottomRight));
        myBodies.Add(Softbody.AddCollider(ref FrontBottomLeft));
        myBodies.Add(Softbody.AddCollider(ref BackTopLeft));
        myBodies.Add(Softbody.AddCollider(ref BackTopRight));
        myBodies.Add(Softbody.AddCollider(ref BackBottomRight));
        myBodies.Add(Softbody.AddCollider(ref BackBottomLeft));

        // Springs 0–3 join top to bottom along the four vertical edges.
        mySprings.Add(Softbody.AddSpring(ref FrontTopLeft, ref FrontBottomLeft)); //i: 0
        mySprings.Add(Softbody.AddSpring(ref FrontTopRight, ref FrontBottomRight));
        mySprings.Add(Softbody.AddSpring(ref BackTopRight, ref BackBottomRight));
        mySprings.Add(Softbody.AddSpring(ref BackTopLeft, ref BackBottomLeft));

        // Springs 4–7 join opposite corners through the body's centre, for example front-top-left
        // to back-bottom-right.
        mySprings.Add(Softbody.AddSpring(ref FrontTopLeft, ref BackBottomRight)); //4
        mySprings.Add(Softbody.AddSpring(ref FrontTopRight, ref BackBottomLeft));
        mySprings.Add(Softbody.AddSpring(ref BackTopRight, ref FrontBottomLeft));
        mySprings.Add(Softbody.AddSpring(ref BackTopLeft, ref FrontBottomRight));

        // Springs 8–11 form a ring around the top face.
        mySprings.Add(Softbody.AddSpring(ref FrontTopLeft, ref FrontTopRight)); //8
        mySprings.Add(Softbody.AddSpring(ref FrontTopRight, ref BackTopRight));
        mySprings.Add(Softbody.AddSpring(ref BackTopRight, ref BackTopLeft));
        mySprings.Add(Softbody.AddSpring(ref BackTopLeft, ref FrontTopLeft));

        // Springs 12–15 form a ring around the bottom face.
        mySprings.Add(Softbody.AddSpring(ref FrontBottomLeft, ref FrontBottomRight)); //12
        mySprings.Add(Softbody.AddSpring(ref FrontBottomRight, ref BackBottomRight));
        mySprings.Add(Softbody.AddSpring(ref BackBottomRight, ref BackBottomLeft));
        mySprings.Add(Softbody.AddSpring(ref BackBottomLeft, ref FrontBottomLeft));

        // Extra pairs are appended from index 16 in list order.
        foreach (var connector in ExtraJointsToConnect)
        {
            mySprings.Add(Softbody.AddSpring(ref connector.PrimaryBone, ref connector.ConnectedBone));
        }

        //Yell when spawned
        var yellClip = YellingClips.GetRandomSoundEffect();
        YellingSource.clip = yellClip.clipToPlay;
        YellingSource.volume = yellClip.effectVolume;
        YellingSource.Play();
    }

    public void PlaySplatterSound()
    {
        Debug.Log("splat");
        
        var splatClip = SplatClips.GetRandomSoundEffect();
        SplatSource.clip = splatClip.clipToPlay;
        SplatSource.volume = splatClip.effectVolume;
        SplatSource.Play();
    }

    //Reseting spring joints, bones, rigidbodies, back to their inital states
    public void ResetSettings()
    {
        //Destroy all spring joints
        foreach (var spring in mySprings)
        {
            // Unity's Destroy takes effect at the end of the frame, so the lists can be cleared
            // right away.
            Destroy(spring);
        }
        mySprings.Clear();
        
        //Destroy all rigidbodies & sphere colliders
        foreach (var body in myBodies)
        {
            Destroy(body);

            // The Rigidbody reference still works here because its destruction hasn't happened
            // yet.
            SphereCollider sphere = body.GetComponent<SphereCollider>();
            if (sphere != null)
            {
                Destroy(sphere);
            }
        }
        myBodies.Clear();
        
        
        //Reset positions
        boneLocations[0].SetState(FrontTopLeft);
        boneLocations[1].SetState(FrontTopRight);
        boneLocations[2].SetState(FrontBottomRight);
        boneLocations[3].SetState(FrontBottomLeft);
        boneLocations[4].SetState(BackTopLeft);
        boneLocations[5].SetState(BackTopRight);
        boneLocations[6].SetState(BackBottomRight);
        boneLocations[7].SetState(BackBottomLeft);
        
        // Default bodies are restored by position: entry i+8 goes to defaultBodies[i]. For
        // example, with three default bodies, entries 8, 9 and 10 are written.
        for (int i = 0; (i + 8) < boneLocations.Count; i++)
        {
            boneLocations[i+8].SetState(defaultBodies[i].gameObject);
        }
    }


    /// <summary>
    /// Snapshots local position and rotation at construction; SetState writes both back.
    /// </summary>
    public class TransformState
    {
        public Vector3 localPos;
        public Quaternion localRot;

        public TransformState(GameObject gObj)
        {
            localPos = gObj.transform.localPosition;
            localRot = gObj.transform.localRotation;
        }

        public void SetState(GameObject gObj)
        {
            gObj.transform.localPosition = localPos;
            gObj.transform.localRotation = localRot;
        }
    }
}
