/*
 * Holds player movement, crouch, mantle, field of view and interaction tuning as a
 * ScriptableObject asset. Values live in private serialized fields edited in the inspector and are
 * exposed through get-only properties, so nothing in this class changes them at runtime.
 */
using UnityEngine;

namespace Ixvonex.FPSController
{
    [CreateAssetMenu(fileName = "New FPS Data", menuName = "Ixvonex/FPSController/Player/FPS Data")]
    public class FPSData : ScriptableObject
    {
        [Header("Move Speeds")]
        [SerializeField] float normalMoveSpeed = 8.5f;
        [SerializeField] float crouchMoveSpeed = 4f;
        [SerializeField] float sprintMoveSpeed = 12f;
        [SerializeField] float leanMoveSpeed = 5f;
        [SerializeField] float mantleMoveSpeed = 7f;
        /// <summary>
        /// The default curve maps key time 0 to 13 and key time 1 to 6, so evaluating it gives a
        /// speed that falls from 13 to 6 across that range.
        /// </summary>
        [SerializeField] AnimationCurve slideSpeedOverDuration = new(new Keyframe(0, 13f), new Keyframe(1, 6f));

        [Header("Move Accelerations")]
        [SerializeField] float normalAcceleration = 0.11f;
        [SerializeField] float sprintAcceleration = 0.06f;
        [SerializeField] float slideAcceleration = 0.04f;
        /// <summary>
        /// Range only limits the inspector slider to 0 through 1; a value written into the asset by
        /// other means is not clamped here.
        /// </summary>
        [SerializeField, Range(0, 1f)] float sprintStrafeMultiplier = 0.5f;

        [SerializeField] float toCrouchTime = 0.25f;
        [SerializeField] float toStandingTime = 0.5f;

        [SerializeField] float standingHeight = 2f;
        [SerializeField] float crouchingHeight = 1f;
        [SerializeField] float slidingHeight = 0.6f;
        [SerializeField] float cameraOffsetFromTop = -0.2f;

        [SerializeField, Range(0, 0.5f)] float groundCheckDistance = 0.05f;
        /// <summary>
        /// Range lets the inspector pick only zero or negative values, from -0.5 up to 0.
        /// </summary>
        [SerializeField, Range(-0.5f, 0)] float groundCheckRadius = -0.05f;
        /// <summary>
        /// An initializer of 1 converts to a mask with only bit 0 set, which selects layer 0,
        /// Unity's Default layer; the other masks initialized to 1 work the same way.
        /// </summary>
        [SerializeField] LayerMask groundCheckLayers = 1;
        [SerializeField] LayerMask crouchCheckLayers = 1;
        [SerializeField] LayerMask mantleCheckLayers = 1;

        [SerializeField] float mantleCheckDistance = 1f;
        /// <summary>
        /// Min keeps the inspector value at zero or above.
        /// </summary>
        [SerializeField, Min(0)] float mantleMinHeight = 0.5f;

        [Tooltip("Force unmantle if the character controller has stayed still for the amount of frames")]
        [SerializeField] int unmantleStillFrames = 2;

        /// <summary>
        /// There is no initializer, so this is 0 unless the asset sets it; jumpAddedSpeed below
        /// behaves the same way.
        /// </summary>
        [SerializeField] float slideAfterSprintTime;

        [SerializeField] float sprintFOVChange = 2f;
        [SerializeField] float slideFOVChange = 6f;
        [SerializeField] float movementFOVChangeSpeed = 10f;

        /// <summary>
        /// Untagged is Unity's built-in default tag, so by default this matches objects that have
        /// no tag assigned.
        /// </summary>
        [SerializeField] string interactTag = "Untagged";
        [SerializeField] LayerMask interactLayers = 1;
        [SerializeField] float interactDistance = 1.5f;

        [Header("Sub Datas")]
        [SerializeField] FPSInputData inputData;

        [Header("Animation Curves (Normalized)")]
        [SerializeField] AnimationCurve toCrouchCurve = new(new Keyframe(0, 0), new Keyframe(1, 1));
        [SerializeField] AnimationCurve toStandingCurve = new(new Keyframe(0, 0), new Keyframe(1, 1));

        [SerializeField] float jumpAddedSpeed;

        public FPSInputData InputData => inputData;

        public float NormalMoveSpeed => normalMoveSpeed;
        public float CrouchMoveSpeed => crouchMoveSpeed;
        public float SprintMoveSpeed => sprintMoveSpeed;
        public float LeanMoveSpeed => leanMoveSpeed;
        public float MantleMoveSpeed => mantleMoveSpeed;
        public float JumpAddedSpeed => jumpAddedSpeed;
        public AnimationCurve SlideSpeedOverDuration => slideSpeedOverDuration;
        public float NormalAcceleration => normalAcceleration;
        public float SprintAcceleration => sprintAcceleration;
        public float SlideAcceleration => slideAcceleration;
        public float SprintStrafeMultiplier => sprintStrafeMultiplier;
        public float ToCrouchTime => toCrouchTime;
        public float ToStandingTime => toStandingTime;
        public float StandingHeight => standingHeight;
        public float CrouchingHeight => crouchingHeight;
        public float SlidingHeight => slidingHeight;
        public float CameraOffsetFromTop => cameraOffsetFromTop;
        public float GroundCheckDistance => groundCheckDistance;
        public float GroundCheckRadius => groundCheckRadius;
        public LayerMask GroundCheckLayers => groundCheckLayers;
        public LayerMask CrouchCheckLayers => crouchCheckLayers;
        public LayerMask MantleCheckLayers => mantleCheckLayers;
        public float MantleCheckDistance => mantleCheckDistance;
        public float MantleMinHeight => mantleMinHeight;
        public int UnmantleStillFrames => unmantleStillFrames;
        public float SlideAfterSprintTime => slideAfterSprintTime;
        public float SprintFOVChange => sprintFOVChange;
        public float SlideFOVChange => slideFOVChange;
        public float MovementFOVChangeSpeed => movementFOVChangeSpeed;
        public string InteractTag => interactTag;
        public LayerMask InteractLayers => interactLayers;
        public float InteractDistance => interactDistance;

        /// <summary>
        /// AnimationCurve is a reference type, so these properties return the asset's own curve
        /// instances, and a caller that edits the keys of a returned curve changes the curve held
        /// by this asset.
        /// </summary>
        public AnimationCurve ToCrouchCurve => toCrouchCurve;
        public AnimationCurve ToStandingCurve => toStandingCurve;
    }
}
