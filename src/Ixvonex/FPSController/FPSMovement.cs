/*
 * Moves a first-person player with a CharacterController, and adds jumping, sprinting, crouching
 * and sliding. Each Update runs a ground sphere cast, updates vertical velocity (gravity or jump
 * take-off), starts or stops sprint from FPSInput, then blends horizontal velocity toward the
 * input direction rotated by the aim yaw transform and moves the controller. Jump and crouch input
 * arrive through listeners that are added in OnEnable. Crouching, standing and sliding run as
 * coroutines that resize the controller through SetHeight. A new height coroutine stops the stored
 * one first, so only one height change runs at a time. GetMaxHeight probes for headroom, so rising
 * stops under ceilings.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

namespace Ixvonex.FPSController
{
	/// <summary>
	/// Moves the player via many methods
	/// </summary>
	[RequireComponent(typeof(FPSInput), typeof(CharacterController))]
	public class FPSMovement : MonoBehaviour
	{
		[Header("Properties")]
		[SerializeField] private FPSData data = null;
		[SerializeField] private Transform aimYTransform = null;
		[Header("Movement Events")]
		[SerializeField] private UnityEvent onJump = null;
		[SerializeField] private UnityEvent onAir = null;
		[SerializeField] private UnityEvent onLanding = null;
		[SerializeField] private UnityEvent onCrouchStart = null;
		[SerializeField] private UnityEvent onCrouchEnd = null;
		[SerializeField] private UnityEvent onStandStart = null;
		[SerializeField] private UnityEvent onStandEnd = null;
		[SerializeField] private UnityEvent onSprintStart = null;
		[SerializeField] private UnityEvent onSprintEnd = null;
		[SerializeField] private UnityEvent onSlideStart = null;
		[SerializeField] private UnityEvent onSlideEnd = null;
		[SerializeField] private UnityEvent onMantleStart = null;
		[SerializeField] private UnityEvent onMantleEnd = null;

		public UnityEvent OnJump => onJump;
		public UnityEvent OnAir => onAir;
		public UnityEvent OnLanding => onLanding;
		public UnityEvent OnCrouchStart => onCrouchStart;
		public UnityEvent OnCrouchEnd => onCrouchEnd;
		public UnityEvent OnStandStart => onStandStart;
		public UnityEvent OnStandEnd => onStandEnd;
		public UnityEvent OnSprintStart => onSprintStart;
		public UnityEvent OnSprintEnd => onSprintEnd;
		public UnityEvent OnSlideStart => onSlideStart;
		public UnityEvent OnSlideEnd => onSlideEnd;
		public UnityEvent OnMantleStart => onMantleStart;
		public UnityEvent OnMantleEnd => onMantleEnd;

		/// <summary>
		/// These references are fetched in OnEnable and are expected on the same GameObject.
		/// Sprint, slide and speed logic read player.Input and player.Data.
		/// </summary>
		private FPSPlayer player = null;
		private FPSInput fpsInput = null;
		private CharacterController characterController = null;
		/// <summary>
		/// The state flags are serialized only so they show in the Inspector. Update and the
		/// coroutines write them.
		/// </summary>
		[SerializeField] private bool isGrounded = false;
		[SerializeField] private bool inAir = false;
		[SerializeField] private bool isCrouched = false;
		[SerializeField] private bool isSprinting = false;
		[SerializeField] private bool isSliding = false;
		[SerializeField] private bool isMantling = false;
		[Header("Debug & Gizmos")]
		[SerializeField] private bool showDebug = false;
		[SerializeField] private bool showGizmos = false;

		public bool IsGrounded => isGrounded;
		public bool InAir => inAir;
		public bool IsCrouched => isCrouched;
		public bool IsSprinting => isSprinting;
		public bool IsSliding => isSliding;
		public bool IsMantling => isMantling;
		/// <summary>
		/// Horizontal controller speed divided by sprint speed, clamped to the 0 to 1 range. For
		/// example, 4 units per second with a sprint speed of 8 gives 0.5. A slide ends once this
		/// drops below 0.35.
		/// </summary>
		private float currentSpeedNormalized = 0f;
		public float CurrentSpeedNormalized => currentSpeedNormalized;
		/// <summary>
		/// Set to 0 at crouching height and 1 at standing height. For example, with a crouch height
		/// of 1 and a standing height of 2, a height of 1.5 gives 0.5. This value blends crouch
		/// speed toward normal speed.
		/// </summary>
		private float currentHeightNormalized = 0f;
		public float CurrentHeightNormalized => currentHeightNormalized;
		private bool transitioningToCrouch = false;
		public bool TransitioningToCrouch => transitioningToCrouch;
		private bool transitioningToStand = false;
		public bool TransitioningToStand => transitioningToStand;
		private float currentHeight = 0f;
		private float currentSlideMoveSpeed = 0f;
		/// <summary>
		/// Lower bound that GetMaxHeight clamps its result to. It is lowered while crouching down
		/// and raised by ceiling hits, but never above the crouching height.
		/// </summary>
		private float currentLowestHeight = 0f;
		/// <summary>
		/// Time at which the last sprint ended. A crouch press within SlideAfterSprintTime of this
		/// still starts a slide.
		/// </summary>
		private float sprintEndTime = 0f;
		private Vector3 lastPosition = Vector3.zero;
		private Vector3 horizontalVelocity = Vector3.zero;
		[SerializeField] private Vector3 verticalVelocity = Vector3.zero;
		/// <summary>
		/// The direction and rotation are saved each frame that the player is not sliding. A slide
		/// therefore keeps the heading it began with, whatever the input.
		/// </summary>
		private Vector3 lastInputDirection = Vector3.zero;
		/// <summary>
		/// While this holds a value, Update skips all horizontal movement and sprint handling.
		/// </summary>
		private Vector3? mantlePosition = null;
		private Quaternion lastInputRotation;
		private float lastGroundedSpeed = 0f;
		/// <summary>
		/// Number of consecutive Update frames in which the transform position did not change. It
		/// is reset to 0 on any movement.
		/// </summary>
		private int samePositionFrames = 0;
		private Coroutine mantleMove = null;
		private Coroutine setJumpedForFrame = null;
		private Coroutine slideOvertime = null;
		private Coroutine setHeightOvertime = null;
		private Coroutine uncrouchCheck = null;
		private bool jumpedThisFrame = false;
		/// <summary>
		/// A jump during a slide is ignored until this becomes true, which happens after 20% of the
		/// slide duration. Setting cancelSlide ends the slide loop on its next pass.
		/// </summary>
		private bool canSlideCancel = false;
		private bool cancelSlide = false;

		/// <summary>
		/// The components must be fetched before the listeners are added, because the handlers use
		/// them. OnDisable removes the same two listeners.
		/// </summary>
		private void OnEnable()
		{
			player = GetComponent<FPSPlayer>();
			fpsInput = GetComponent<FPSInput>();
			characterController = GetComponent<CharacterController>();
			fpsInput.OnJumpInput.AddListener(OnJumpInput);
			fpsInput.OnCrouchInput.AddListener(OnCrouchInput);
		}

		private void OnDisable()
		{
			fpsInput.OnJumpInput.RemoveListener(OnJumpInput);
			fpsInput.OnCrouchInput.RemoveListener(OnCrouchInput);
		}

		/// <summary>
		/// Starting at standing height sizes the controller and places the camera before the first
		/// Update.
		/// </summary>
		private void Start()
		{
			SetHeight(data.StandingHeight);
			lastPosition = transform.position;
		}

		#region States

		/// <summary>
		/// The sphere starts at the controller center and is slightly wider than the capsule. It
		/// sweeps down half the height, minus the radius, plus the skin width and
		/// GroundCheckDistance. For example, a height of 2, radius of 0.5, skin of 0.08 and
		/// distance of 0.1 give a sweep of 0.68. Triggers are ignored.
		/// </summary>
		private bool GroundCast()
		{
			bool grounded = false;
			if (Physics.SphereCast(transform.position + characterController.center, 
				characterController.radius + characterController.skinWidth + data.GroundCheckRadius, 
				Vector3.down, 
				out RaycastHit hit, 
				characterController.height * 0.5f - characterController.radius + characterController.skinWidth + data.GroundCheckDistance, 
				data.GroundCheckLayers, 
				QueryTriggerInteraction.Ignore))
			{
				grounded = true;
			}
			else
			{
				grounded = false;
			}
			return grounded;
		}

		private void Update()
		{
			// Detect ground status
			isGrounded = GroundCast();

			// Apply vertical velocity
			if (isGrounded)
			{
				// Apply gravity based on state
				if (!jumpedThisFrame)
				{
					// While grounded and not jumping, the vertical speed is held at twice gravity,
					// which is -19.62 by default. This value is not accumulated, so it acts as a
					// steady downward push.
					verticalVelocity.y = gravity * 2f;
				}
				else
				{
					// Take-off speed is sqrt(-2·h·g); with h = 1 and g = -9.81 that is about 4.43.
					verticalVelocity.y = Mathf.Sqrt(jumpHeight * -2f * gravity);
				}
				// Landing fires once, on the first grounded frame after a frame spent in the air.
				if (onLanding != null && inAir)
				{
					inAir = false;
					if (showDebug)
					{
						Debug.Log($"<color=magenta>Landing!</color>");
					}
					onLanding.Invoke();
				}
				characterController.Move(verticalVelocity * Time.deltaTime);
			}
			else
			{
				// Trigger air events and zero initial gravity
				if (!inAir)
				{
					// On the first airborne frame, a downward ground push is cleared so the fall
					// starts from 0. An upward jump speed is kept.
					if (verticalVelocity.y < 0f)
					{
						verticalVelocity.y = 0f;
					}
					if (showDebug)
					{
						Debug.Log($"<color=magenta>Air!</color>");
					}
					if (onAir != null)
					{
						onAir.Invoke();
					}
				}

				// Apply gravity
				verticalVelocity.y += gravity * Time.deltaTime;
				inAir = true;
			}

			if (!mantlePosition.HasValue)
			{
				Vector3 localInputDirection;
				Quaternion worldInputRotation;
				if (isSliding)
				{
					localInputDirection = lastInputDirection;
					worldInputRotation = lastInputRotation;
				}
				else
				{
					// While sprinting, sideways input is scaled by SprintStrafeMultiplier before
					// the direction is saved.
					localInputDirection = lastInputDirection = new Vector3(fpsInput.MoveValue.x * (isSprinting ? data.SprintStrafeMultiplier : 1f), 0f, fpsInput.MoveValue.y);
					worldInputRotation = lastInputRotation = aimYTransform.rotation;
				}

				// Sprint stops when sprint input is released, when move input is weaker than
				// SprintMoveInputThreshold, or when its angle exceeds
				// SprintMoveInputAgleThreshold.
				if (!fpsInput.IsSprintInputPressed || (player.Input.MoveValue.magnitude < player.Data.InputData.SprintMoveInputThreshold || player.Input.MoveValueAngle > player.Data.InputData.SprintMoveInputAgleThreshold))
				{
					StopSprint();
				}
				else if (fpsInput.IsSprintInputPressed)
				{
					Sprint();
				}

				var worldInputDirection = ToWorld(localInputDirection, worldInputRotation);
				// The lerp factor is applied once per frame and is not scaled by deltaTime. For
				// example, a factor of 0.1 closes 10% of the gap to the target velocity each
				// frame.
				horizontalVelocity = Vector3.Lerp(horizontalVelocity, worldInputDirection * GetSpeedBasedOnState(), isSprinting ? data.SprintAcceleration : isSliding ? data.SlideAcceleration : data.NormalAcceleration);
				// Vertical velocity is added here only in the air or on the jump frame. While
				// grounded, it was already applied by the separate Move above.
				characterController.Move((horizontalVelocity + (inAir || jumpedThisFrame ? verticalVelocity : Vector3.zero)) * Time.deltaTime);

				var horizontalSpeed = new Vector3(characterController.velocity.x, 0, characterController.velocity.z);
				currentSpeedNormalized = Mathf.Clamp01(horizontalSpeed.magnitude / data.SprintMoveSpeed);
			}

			if (transform.position == lastPosition)
			{
				samePositionFrames += 1;
			}
			else
			{
				samePositionFrames = 0;
			}
			lastPosition = transform.position;
		}

		/// <summary>
		/// While grounded, states are checked in this order: sliding, then crouched, then
		/// sprinting, then normal. Each result is stored as lastGroundedSpeed. In the air, the
		/// speed is the last grounded speed plus JumpAddedSpeed. For example, a jump from a sprint
		/// at 8 with an added 1 gives 9 for the whole time in the air.
		/// </summary>
		private float GetSpeedBasedOnState()
		{
			if (isGrounded)
			{
				if (isSliding)
				{
					return lastGroundedSpeed = currentSlideMoveSpeed;
				}
				else if (isCrouched)
				{
					return lastGroundedSpeed = Mathf.Lerp(data.CrouchMoveSpeed, data.NormalMoveSpeed, currentHeightNormalized);
				}
				else if (isSprinting)
				{
					return lastGroundedSpeed = data.SprintMoveSpeed;
				}
				else
				{
					return lastGroundedSpeed = data.NormalMoveSpeed;
				}
			}
			else
			{
				return lastGroundedSpeed + player.Data.JumpAddedSpeed;
			}
		}

		/// <summary>
		/// A release, an airborne press, or a press during the first part of a slide does nothing.
		/// Otherwise cancelSlide ends any running slide, and a one-frame coroutine replaces any
		/// earlier one so that jumpedThisFrame is set fresh.
		/// </summary>
		private void OnJumpInput(bool inputValue)
		{
			if (!isGrounded || !inputValue || (isSliding && !canSlideCancel))
			{
				return;
			}
			// Cancel slide
			cancelSlide = true;

			// Cancel jumping check
			if (setJumpedForFrame != null)
			{
				StopCoroutine(setJumpedForFrame);
				setJumpedForFrame = null;
			}

			// Set jumped to true for a frame
			if (gameObject.activeInHierarchy)
			{
				setJumpedForFrame = StartCoroutine(SetJumpedForFrame());
			}

			if (showDebug)
			{
				Debug.Log($"<color=magenta>Jump!</color>");
			}
			if (onJump != null)
			{
				onJump.Invoke();
			}
		}

		/// <summary>
		/// jumpedThisFrame stays true until the coroutine resumes on the next frame. Update reads
		/// it to apply take-off speed and vertical movement.
		/// </summary>
		private IEnumerator SetJumpedForFrame()
		{
			jumpedThisFrame = true;
			yield return null;
			jumpedThisFrame = false;
		}

		/// <summary>
		/// On a press, Crouch runs first. When the player is sprinting, Crouch returns early and
		/// Slide takes over. When the player is not sprinting, Crouch starts, and Slide still
		/// starts if the press falls within the slide window after the sprint ended.
		/// </summary>
		private void OnCrouchInput(bool inputValue)
		{
			// Crouch/slide or stand
			if (inputValue)
			{
				Crouch();
				Slide();
			}
			else
			{
				Stand();
			}
		}

		/// <summary>
		/// Sprint will not start while mantling or sliding. From a crouch, it starts only if there
		/// is headroom for standing height. Otherwise only player.Input.CrouchCancels is called.
		/// </summary>
		public void Sprint()
		{
			if (isSprinting || isMantling || isSliding)
			{
				return;
			}
			if (!isCrouched || (isCrouched && GetMaxHeight(data.StandingHeight) >= data.StandingHeight))
			{
				player.Input.SprintCancels();
				isSprinting = true;
				if (showDebug)
				{
					Debug.Log($"<color=green>Sprint Start!</color>");
				}

				if (onSprintStart != null)
				{
					onSprintStart.Invoke();
				}
			}
			else
			{
				player.Input.CrouchCancels();
			}
		}

		public void StopSprint()
		{
			if (!isSprinting)
			{
				return;
			}
			// The end time is recorded so that Slide can allow a slide shortly after sprinting.
			sprintEndTime = Time.time;
			isSprinting = false;
			if (showDebug)
			{
				Debug.Log($"<color=green>Sprint End!</color>");
			}

			if (onSprintEnd != null)
			{
				onSprintEnd.Invoke();
			}
		}

		private void Crouch()
		{
			if (isSprinting || isSliding)
			{
				return;
			}
			player.Input.CrouchCancels();
			if (showDebug)
			{
				Debug.Log($"<color=orange>Crouch!</color>");
			}

			// Any running crouch or stand coroutine is stopped first, so two height changes never
			// compete.
			StopStoredCoroutine(ref setHeightOvertime);
			setHeightOvertime = StartCoroutine(GoToCrouch(data.ToCrouchCurve, data.ToCrouchTime, data.CrouchingHeight, onCrouchStart, onCrouchEnd));
		}

		private void Slide()
		{
			// Returns when the player is already sliding, or when the player is not sprinting and
			// the window after the last sprint has passed.
			if (Time.time > sprintEndTime + player.Data.SlideAfterSprintTime && !isSprinting || isSliding)
			{
				return;
			}
			
			// Stop sprinting
			StopSprint();

			if (slideOvertime != null)
			{
				StopCoroutine(slideOvertime);
				slideOvertime = null;
			}

			slideOvertime = StartCoroutine(SlideOvertime());
		}

		private void Stand()
		{
			if (!isCrouched || isSliding)
			{
				return;
			}
			if (showDebug)
			{
				Debug.Log($"<color=orange>Stand!</color>");
			}

			StopStoredCoroutine(ref setHeightOvertime);
			setHeightOvertime = StartCoroutine(GoToStand(data.ToStandingCurve, data.ToStandingTime, data.StandingHeight, onStandStart, onStandEnd));
		}

		/// <summary>
		/// The slide lasts until the time of the last key of SlideSpeedOverDuration, and the slide
		/// speed is read from that curve each frame. The slide ends early if it is cancelled by a
		/// jump or if speed falls below 0.35. After 20% of the slide, it also ends when move input
		/// points against the velocity (a dot product of -0.5 or less, where full backward input
		/// gives -1). Afterwards the method chooses a posture. It crouches if crouch is pressed
		/// with the stay-crouched option or the crouch device is still on, or if there is no
		/// headroom. Otherwise it stands.
		/// </summary>
		private IEnumerator SlideOvertime()
		{
			if (showDebug)
			{
				Debug.Log($"<color=blue>Slide Start!</color>");
			}
			isSliding = true;
			cancelSlide = false;
			canSlideCancel = false;
			onSlideStart.Invoke();
			StopStoredCoroutine(ref setHeightOvertime);
			setHeightOvertime = StartCoroutine(GoToCrouch(data.ToCrouchCurve, data.ToCrouchTime, data.SlidingHeight, null, null));

			float timer = 0f;
			while (timer <= data.SlideSpeedOverDuration.keys[data.SlideSpeedOverDuration.length - 1].time && !cancelSlide)
			{
				var currentDirectionDot = Vector3.Dot(characterController.velocity.normalized, player.AimAxisYTransform.TransformDirection(new Vector3(fpsInput.MoveValue.x, 0f, fpsInput.MoveValue.y)));
				// Allow cancel after set time to prevent skipping animation
				if (timer >= data.SlideSpeedOverDuration.keys[data.SlideSpeedOverDuration.length - 1].time * 0.2f)
				{
					canSlideCancel = true;
				}
				if ((canSlideCancel && currentDirectionDot <= -0.5f) || currentSpeedNormalized < 0.35f)
				{
					break;
				}
				currentSlideMoveSpeed = data.SlideSpeedOverDuration.Evaluate(timer);
				timer += Time.deltaTime;
				yield return null;
			}
			cancelSlide = false;
			canSlideCancel = false;
			if (showDebug)
			{
				Debug.Log($"<color=blue>Slide End!</color>");
			}
			isSliding = false;
			onSlideEnd.Invoke();

			if (fpsInput.IsCrouchInputPressed && player.Data.InputData.ToggleCrouchStayCrouchedAfterSlide)
			{
				Crouch();
			}
			else if (fpsInput.CrouchInputDeviceValue.IsOn)
			{
				Crouch();
			}
			else if (GetMaxHeight(data.StandingHeight) >= data.StandingHeight)
			{
				Stand();
			}
			else
			{
				Crouch();
			}
		}

		/// <summary>
		/// isCrouched is set immediately. The loop keeps running past the duration while headroom
		/// is below the target. When shrinking, the target is fixed and currentLowestHeight follows
		/// the current height down. When growing, for example from sliding height to crouching
		/// height, headroom is probed at crouching height each frame.
		/// </summary>
		private IEnumerator GoToCrouch(AnimationCurve curve, float duration, float toHeight, UnityEvent startEvent, UnityEvent endEvent)
		{
			// Set state
			isCrouched = true;
			transitioningToCrouch = true;
			if (startEvent != null)
			{
				startEvent.Invoke();
			}
			var startHeight = currentHeight;
			var maxHeight = toHeight;
			var timer = 0f;
			while (timer < duration || maxHeight < toHeight)
			{
				// Only detect if moving stand isn't allowed
				if (toHeight >= startHeight)
				{
					maxHeight = GetMaxHeight(data.CrouchingHeight);
				}
				SetHeight(Mathf.Lerp(startHeight, maxHeight, curve.Evaluate(timer / duration)));
				if (toHeight < startHeight)
				{
					if (currentHeight < currentLowestHeight)
					{
						currentLowestHeight = currentHeight;
					}
				}
				timer += Time.deltaTime;
				yield return null;
			}

			// Set final height
			transitioningToCrouch = false;
			SetHeight(toHeight);
			if (endEvent != null)
			{
				endEvent.Invoke();
			}
		}

		/// <summary>
		/// Headroom is probed every frame. Under a ceiling, maxHeight stays below the target, so
		/// the loop holds the player at the reachable height until it clears. isCrouched is cleared
		/// only after the full height is reached.
		/// </summary>
		private IEnumerator GoToStand(AnimationCurve curve, float duration, float toHeight, UnityEvent startEvent, UnityEvent endEvent)
		{
			// Set state
			transitioningToStand = true;
			if (startEvent != null)
			{
				startEvent.Invoke();
			}
			var startHeight = currentHeight;
			var maxHeight = toHeight;
			var timer = 0f;
			while (timer < duration || maxHeight < toHeight)
			{
				maxHeight = GetMaxHeight(data.StandingHeight);
				SetHeight(Mathf.Lerp(startHeight, maxHeight, curve.Evaluate(timer / duration)));
				timer += Time.deltaTime;
				yield return null;
			}

			// Set final height
			SetHeight(toHeight);
			isCrouched = false;
			player.Input.StandCancels();
			transitioningToStand = false;
			if (endEvent != null)
			{
				endEvent.Invoke();
			}
		}

		/// <summary>
		/// The sphere is cast upward from the center of the capsule's bottom sphere. A hit gives a
		/// height of hit distance plus radius plus skin. For example, a distance of 0.9, radius of
		/// 0.5 and skin of 0.08 give 1.48. The result is clamped between currentLowestHeight and
		/// the target. If nothing is hit, the target is returned.
		/// </summary>
		public float GetMaxHeight(float targetHeight)
		{
			if (Physics.SphereCast(transform.position + Vector3.up * characterController.radius, characterController.radius, Vector3.up, out RaycastHit hit, targetHeight - characterController.radius, data.CrouchCheckLayers, QueryTriggerInteraction.Ignore))
			{
				var currentHeight = hit.distance + characterController.radius + characterController.skinWidth;
				if (currentHeight > currentLowestHeight)
				{
					currentLowestHeight = Mathf.Clamp(currentHeight, currentLowestHeight, data.CrouchingHeight);
				}
				return Mathf.Clamp(currentHeight, currentLowestHeight, targetHeight);
			}
			else
			{
				return targetHeight;
			}
		}

		private void SetHeight(float newHeight)
		{
			// The center is placed at half the height, so the capsule bottom stays at the
			// transform origin while the height changes. The camera transform is placed at the top
			// plus CameraOffsetFromTop.
			characterController.center = (Vector3.up * newHeight) * 0.5f;
			characterController.height = newHeight;
			aimYTransform.localPosition = new Vector3(0f, newHeight + data.CameraOffsetFromTop, 0f);
			currentHeight = newHeight;
			currentHeightNormalized = Mathf.Clamp01((currentHeight - data.CrouchingHeight) / (data.StandingHeight - data.CrouchingHeight));
		}

		#endregion

		#region Jump

		/// <summary>
		/// Update uses these values both for the jump take-off speed and for gravity.
		/// </summary>
		[SerializeField] private float jumpHeight = 1f;
		[SerializeField] private float gravity = -9.81f;

		#endregion

		#region Utility

		/// <summary>
		/// Rotates the local input direction by the aim yaw rotation to get a world direction.
		/// </summary>
		internal static Vector3 ToWorld(Vector3 localVector, Quaternion worldRotation) => worldRotation * localVector;

		/// <summary>
		/// The coroutine is taken by ref, so the caller's stored field is also set to null.
		/// </summary>
		private void StopStoredCoroutine(ref Coroutine coroutine)
		{
			if (coroutine != null)
			{
				StopCoroutine(coroutine);
				coroutine = null;
			}
		}

		/// <summary>
		/// Draws the sphere where the ground cast ends, in green when grounded and red otherwise.
		/// Nothing is drawn before the controller reference has been fetched.
		/// </summary>
		private void OnDrawGizmos()
		{
			if (!showGizmos || characterController == null)
			{
				return;
			}
			var groundCenter = transform.position + characterController.center;
			groundCenter.y -= (characterController.height * 0.5f - characterController.radius + characterController.skinWidth + data.GroundCheckDistance);
			if (isGrounded)
			{
				Gizmos.color = Color.green;
			}
			else
			{
				Gizmos.color = Color.red;
			}
			Gizmos.DrawWireSphere(groundCenter, characterController.radius + data.GroundCheckRadius);
		}

		#endregion
	}
}
