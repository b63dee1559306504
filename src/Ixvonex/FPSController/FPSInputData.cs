/*
 * Holds the player's input settings as a ScriptableObject asset, which is created from the asset
 * menu and edited in the Inspector. These include toggle-versus-hold modes, sprint input limits,
 * sensitivities, deadzones, response and acceleration curves, aim assist and aim friction. Other
 * components read the values through read-only properties, except for mouse sensitivity, which can
 * also be set at runtime. A list of blockers maps a blocker action to the actions it blocks.
 * IsActionBlocked and GetBlockedActions answer queries by scanning that list from start to end.
 * Entries are matched by comparing each entry's converted action with the given InputAction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Ixvonex.FPSController
{
	/// <summary>
	/// Contains all of the data needed for input/actions
	/// </summary>
	[CreateAssetMenu(fileName = "New FPS Input Data", menuName = "Ixvonex/FPSController/Player/FPS Input Data")]
	public class FPSInputData : ScriptableObject
	{
		/// <summary>
		/// When true, crouch input toggles the crouched state instead of acting as a hold.
		/// </summary>
		[SerializeField] 
		private bool toggleCrouchInput = false;
		/// <summary>
		/// Read after a slide ends: if crouch input is still pressed and this is true, the player
		/// crouches instead of standing.
		/// </summary>
		[SerializeField] 
		private bool toggleCrouchStayCrouchedAfterSlide = false;
		[SerializeField] 
		private bool toggleSprintInput = false;
		[SerializeField] 
		private bool toggleLeanInput = false;
		[Space, SerializeField] 
		private bool stopMoveEndsLeanInput = false;
		/// <summary>
		/// Sprint is stopped when the move input magnitude falls below this value. For example, a
		/// stick pushed to 0.4 stops sprinting with the default of 0.5.
		/// </summary>
		[SerializeField] 
		private float sprintMoveInputThreshold = 0.5f;
		/// <summary>
		/// Sprint is also stopped when the move input angle exceeds this many degrees. The
		/// Inspector range is 0 to 90.
		/// </summary>
		[SerializeField, Range(0f, 90f)] 
		private float sprintMoveInputAgleThreshold = 45f;
		/// <summary>
		/// Exposed with a setter, so unlike the other settings it can be changed at runtime.
		/// </summary>
		[Space, SerializeField] 
		private float aimSensitivityMouse = 0.03f;
		[SerializeField] 
		private float aimXSensitivityController = 130f;
		[SerializeField] 
		private float aimYSensitivityController = 80f;
		/// <summary>
		/// Inner and outer deadzones for stick movement input. Both are limited in the Inspector to
		/// the 0 to 1 range.
		/// </summary>
		[Header("Controller Move Deadzone")]
		[SerializeField, Range(0f, 1f)] 
		private float moveDeadzoneMin = 0f;
		[SerializeField, Range(0f, 1f)] 
		private float moveDeadzoneMax = 1f;
		[Space, SerializeField, Range(0f, 1f)] 
		private float aimDeadzoneMin = 0f;
		[SerializeField, Range(0f, 1f)] 
		private float aimDeadzoneMax = 1f;
		[Header("Controller Response Curve")]
		[SerializeField] 
		private bool useAimResponseCurve = true;
		/// <summary>
		/// The default is a straight line from (0,0) to (1,1), so it maps each input value to
		/// itself until the curve is edited.
		/// </summary>
		[SerializeField] 
		private AnimationCurve aimResponseCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		[Header("Controller Aim Acceleration")]
		[SerializeField] 
		private bool useAimAcceleration = true;
		/// <summary>
		/// Input magnitude, from 0 to 1, at which aim acceleration starts to apply.
		/// </summary>
		[SerializeField, Range(0f, 1f)] 
		private float aimAccelerationActivationThreshold = 0.5f;
		[SerializeField] 
		private AnimationCurve aimAccelerationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		[SerializeField] 
		private float aimAccelerationSpeed = 1f;
		[SerializeField] 
		private float aimAccelerationScale = 1f;
		[Header("Aim Assist")]
		[SerializeField] 
		private bool useAimAssist = true;
		[SerializeField] 
		private string aimAssistTag = "Enemy";
		/// <summary>
		/// Both masks default to 1, which is the first layer only.
		/// </summary>
		[SerializeField] 
		private LayerMask aimAssistLayers = 1;
		[SerializeField] 
		private LayerMask aimAssistObstacleLayers = 1;
		[SerializeField, Min(0f)] 
		private float aimAssistMinDistance = 1f;
		[SerializeField, Min(0.1f)] 
		private float aimAssistRadius = 0.5f;
		[SerializeField, Min(0.1f)] 
		private float aimAssistHorizontalTime = 1f;
		[SerializeField, Min(0.1f)] 
		private float aimAssistVerticalTime = 1.5f;
		/// <summary>
		/// The default curve evaluates to 1 at 0, dips to 0.2 at 0.5 and ends at 0.75 at 1.
		/// </summary>
		[SerializeField] 
		private AnimationCurve aimAssistTimeADSCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 0.2f), new Keyframe(1f, 0.75f));
		[SerializeField, Range(0.1f, 1f)] 
		private float aimAssistMeleeSpeedMultiplier = 0.5f;
		[SerializeField, Range(0f, 1f)]
		private float aimAssistVelocityThreshold = 0.5f;
		[Header("Aim Friction")]
		[SerializeField] 
		private bool useAimFriction = true;
		/// <summary>
		/// The three friction curves have no keys by default and must be assigned in the Inspector.
		/// </summary>
		[SerializeField] 
		private AnimationCurve aimFrictionHorizontalCurve = null;
		[SerializeField] 
		private AnimationCurve aimFrictionVerticalCurve = null;
		[SerializeField] 
		private AnimationCurve aimFrictionDistanceCurve = null;
		[SerializeField, Range(0f, 1f)]
		private float aimFrictionVelocityThreshold = 0.5f;
		/// <summary>
		/// The Inspector caps this at 89 degrees.
		/// </summary>
		[Space, SerializeField, Range(0f, 89f)] 
		private float aimXAngleLimit = 82f;
		[Space(20f), SerializeField] 
		private List<InputActionBlocker> actionBlockers = null;

		public bool ToggleCrouchInput => toggleCrouchInput;
		public bool ToggleCrouchStayCrouchedAfterSlide => toggleCrouchStayCrouchedAfterSlide;
		public bool ToggleSprintInput => toggleSprintInput;
		public bool ToggleLeanInput => toggleLeanInput;
		public bool StopMoveEndsLeanInput => stopMoveEndsLeanInput;
		public float SprintMoveInputThreshold => sprintMoveInputThreshold;
		public float SprintMoveInputAgleThreshold => sprintMoveInputAgleThreshold;
		public float AimSensitivityMouse { get => aimSensitivityMouse; set => aimSensitivityMouse = value; }
		public float AimXSensitivityController => aimXSensitivityController;
		public float AimYSensitivityController => aimYSensitivityController;
		public float MoveDeadzoneMin => moveDeadzoneMin;
		public float MoveDeadzoneMax => moveDeadzoneMax;
		public float AimDeadzoneMin => aimDeadzoneMin;
		public float AimDeadzoneMax => aimDeadzoneMax;
		public bool UseAimReponseCurve => useAimResponseCurve;
		public AnimationCurve AimResponseCurve => aimResponseCurve;
		public bool UseAimAcceleration => useAimAcceleration;
		public float AimAccelerationActivationThreshold => aimAccelerationActivationThreshold;
		public AnimationCurve AimAccelerationCurve => aimAccelerationCurve;
		public float AimAccelerationSpeed => aimAccelerationSpeed;
		public float AimAccelerationScale => aimAccelerationScale;
		public bool UseAimAssist => useAimAssist;
		public string AimAssistTag => aimAssistTag;
		public LayerMask AimAssistLayers => aimAssistLayers;
		public LayerMask AimAssistObstacleLayers => aimAssistObstacleLayers;
		public float AimAssistMinDistance => aimAssistMinDistance;
		public float AimAssistRadius => aimAssistRadius;
		public float AimAssistHorizontalTime => aimAssistHorizontalTime;
		public float AimAssistVerticalTime => aimAssistVerticalTime;
		public AnimationCurve AimAssistTimeADSCurve => aimAssistTimeADSCurve;
		public float AimAssistMeleeSpeedMultiplier => aimAssistMeleeSpeedMultiplier;
		public float AimAssistVelocityThreshold => aimAssistVelocityThreshold;
		public bool UseAimFriction => useAimFriction;
		public AnimationCurve AimFrictionHorizontalCurve => aimFrictionHorizontalCurve;
		public AnimationCurve AimFrictionVerticalCurve => aimFrictionVerticalCurve;
		public AnimationCurve AimFrictionDistanceCurve => aimFrictionDistanceCurve;
		public float AimFrictionVelocityThreshold => aimFrictionVelocityThreshold;
		public float AimXAngleLimit => aimXAngleLimit;
		public List<InputActionBlocker> ActionBlockers => actionBlockers;

		/// <summary>
		/// Runs in the editor when the asset is loaded or a value changes. It asks each blocker
		/// entry to refresh its stored class name.
		/// </summary>
		protected void OnValidate()
		{
			foreach (InputActionBlocker actionBlocker in actionBlockers)
			{
				actionBlocker.UpdateClassName();
			}
		}

		/// <summary>
		/// Check whether an action is blocked
		/// </summary>
		/// <param name="checkAction">The action to check if it's blocked</param>
		/// <param name="againstAction">The action to check against the potentially blocked action</param>
		/// <returns>Whether the action is blocked</returns>
		public bool IsActionBlocked(InputAction checkAction, InputAction againstAction)
		{
			for (int i = 0; i < actionBlockers.Count; i++)
			{
				if (againstAction == actionBlockers[i].Action.ToInputAction() && actionBlockers[i].IsInBlockedActions(checkAction))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Gets all blocked actions by a blocker action
		/// </summary>
		/// <param name="blockerAction">The action to check for the blocked actions</param>
		/// <returns>All blocked actions by an action</returns>
		public List<InputAction> GetBlockedActions(InputAction blockerAction)
		{
			List<InputAction> blockedActions = new List<InputAction>();
			for (int i = 0; i < actionBlockers.Count; i++)
			{
				if (blockerAction == actionBlockers[i].Action.ToInputAction())
				{
					for (int j = 0; j < actionBlockers[i].BlockedActions.Count; j++)
					{
						blockedActions.Add(actionBlockers[i].BlockedActions[j].ToInputAction());
					}
				}
			}
			return blockedActions;
		}
	}
}
