using UnityEngine;
using UnityEngine.InputSystem;

namespace Ixvonex.FPSController
{
	/// <summary>
	/// Reads the player's move, jump, crouch and sprint actions every frame, with the toggles,
	/// deadzone and action blockers of the player's input data
	/// </summary>
	public class FPSInput : MonoBehaviour
	{
		[Header("Input Actions")]
		[SerializeField] private InputActionReference moveAction = null;
		[SerializeField] private InputActionReference jumpAction = null;
		[SerializeField] private InputActionReference crouchAction = null;
		[SerializeField] private InputActionReference sprintAction = null;
		[Header("Input Events")]
		[SerializeField] private BoolUnityEvent onJumpInput = null;
		[SerializeField] private BoolUnityEvent onCrouchInput = null;

		public BoolUnityEvent OnJumpInput => onJumpInput;
		public BoolUnityEvent OnCrouchInput => onCrouchInput;

		private FPSPlayer player = null;
		private Vector2 moveValue = Vector2.zero;
		private float moveValueAngle = 0f;
		private bool isSprintInputPressed = false;
		private bool isCrouchInputPressed = false;
		private BoolValue crouchInputDeviceValue = new BoolValue();

		public Vector2 MoveValue => moveValue;
		/// <summary>
		/// Degrees between the move stick and straight ahead
		/// </summary>
		public float MoveValueAngle => moveValueAngle;
		public bool IsSprintInputPressed => isSprintInputPressed;
		public bool IsCrouchInputPressed => isCrouchInputPressed;
		/// <summary>
		/// Whether the crouch control is physically held, whatever the toggle says
		/// </summary>
		public BoolValue CrouchInputDeviceValue => crouchInputDeviceValue;

		private void Awake()
		{
			player = GetComponent<FPSPlayer>();
		}

		private void Update()
		{
			var inputData = player.Data.InputData;

			// Move, rescaled so the deadzone range maps to 0..1
			var rawMove = moveAction.action.ReadValue<Vector2>();
			moveValue = rawMove.normalized * Mathf.InverseLerp(inputData.MoveDeadzoneMin, inputData.MoveDeadzoneMax, rawMove.magnitude);
			moveValueAngle = Vector2.Angle(Vector2.up, moveValue);

			// Jump
			if (WasPressed(jumpAction))
			{
				onJumpInput.Invoke(true);
			}
			else if (jumpAction.action.WasReleasedThisFrame())
			{
				onJumpInput.Invoke(false);
			}

			// Crouch, held or toggled
			crouchInputDeviceValue.IsOn = crouchAction.action.IsPressed();
			if (WasPressed(crouchAction))
			{
				isCrouchInputPressed = !inputData.ToggleCrouchInput || !isCrouchInputPressed;
				onCrouchInput.Invoke(isCrouchInputPressed);
			}
			else if (!inputData.ToggleCrouchInput && crouchAction.action.WasReleasedThisFrame())
			{
				isCrouchInputPressed = false;
				onCrouchInput.Invoke(false);
			}

			// Sprint, held or toggled
			if (WasPressed(sprintAction))
			{
				isSprintInputPressed = !inputData.ToggleSprintInput || !isSprintInputPressed;
			}
			else if (!inputData.ToggleSprintInput && sprintAction.action.WasReleasedThisFrame())
			{
				isSprintInputPressed = false;
			}
		}

		/// <summary>
		/// A press counts unless another held action blocks it
		/// </summary>
		private bool WasPressed(InputActionReference actionReference)
		{
			var action = actionReference.action;
			if (!action.WasPressedThisFrame())
			{
				return false;
			}
			foreach (var other in new[] { moveAction, jumpAction, crouchAction, sprintAction })
			{
				if (other.action != action && other.action.IsPressed() && player.Data.InputData.IsActionBlocked(action, other.action))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Sprint starting turns crouch off, and the movement stands
		/// </summary>
		public void SprintCancels()
		{
			isCrouchInputPressed = false;
			onCrouchInput.Invoke(false);
		}

		/// <summary>
		/// Crouching turns a toggled sprint off
		/// </summary>
		public void CrouchCancels()
		{
			if (player.Data.InputData.ToggleSprintInput)
			{
				isSprintInputPressed = false;
			}
		}

		/// <summary>
		/// Standing up turns crouch off without an event
		/// </summary>
		public void StandCancels()
		{
			isCrouchInputPressed = false;
		}
	}
}
