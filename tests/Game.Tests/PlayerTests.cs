/*
 * Drives the first-person player through named input actions on a scene built fresh for each test,
 * then checks movement, crouching, sliding, jumping and input handling. Each test sets an action's
 * value or presses it, advances the engine by whole frames or by seconds, and reads back the
 * character controller and the movement and input components. Held actions stay held until
 * released, so the order of press, step and release calls decides what each step sees.
 */
using System.Collections.Generic;
using Ixvonex.FPSController;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests : EngineTest
    {
        private readonly GameScene scene;
        /// <summary>
        /// Each test gets its own constructed scene, already one frame in, so every component's
        /// Start has run before the first input.
        /// </summary>
        public PlayerTests() => scene = StartedScene();
        private FPSMovement Player => scene.Player;
        /// <summary>
        /// Read on each access, so a destroyed player surfaces here rather than through a stale
        /// reference.
        /// </summary>
        private CharacterController Body => scene.Player.GetComponent<CharacterController>();
        private FPSInput Input => scene.Player.GetComponent<FPSInput>();
        private void Press(string action) => scene.Actions[action].Press();
        private void Release(string action) => scene.Actions[action].Release();

        [Fact]
        public void ThePlayerWalksAlongTheAimAndSprintsOnlyAboveTheThresholdWithinTheAngle()
        {
            // Turning the hand's parent 90° about y makes a forward stick move the player along
            // world +x, which is why the expected velocities below have only an x part.
            scene.Hand.parent.rotation = Quaternion.Euler(0, 90, 0);
            scene.Actions["Move"].Set(new Vector2(0, 1));
            Engine.Run(1f);
            // After one second the walk has reached its full 8.5 units per second along +x, to
            // within 0.02.
            Assert.True(Vector3.Distance(new Vector3(8.5f, 0, 0), Body.velocity) < 0.02f);

            Press("Sprint");
            Engine.Run(1.5f);
            Assert.True(Player.IsSprinting);
            // After another 1.5 s with sprint held, the speed has settled at 12 along the same
            // axis.
            Assert.True(Vector3.Distance(new Vector3(12f, 0, 0), Body.velocity) < 0.02f);

            // A purely sideways stick lies 90° off the aim, outside the sprint angle, so sprinting
            // stops on the next frame even though sprint is still held.
            scene.Actions["Move"].Set(new Vector2(1, 0));
            Engine.Step(Frame);
            Assert.False(Player.IsSprinting);
            // A forward stick of 0.4 is inside the angle but below the threshold, so sprinting
            // stays off.
            scene.Actions["Move"].Set(new Vector2(0, 0.4f));
            Engine.Step(Frame);
            Assert.False(Player.IsSprinting);
        }

        [Fact]
        public void CrouchAndStandTakeTimeAndACeilingKeepsThePlayerDown()
        {
            Press("Crouch");
            // After 0.1 s the player counts as crouched while the height is still between standing
            // and crouched, so the change takes time.
            Engine.Run(0.1f);
            Assert.True(Player.IsCrouched);
            Assert.InRange(Body.height, 1.01f, 1.99f);
            Engine.Run(0.3f);
            // By 0.4 s in total the crouch has finished at a height of exactly 1.
            Assert.Equal(1f, Body.height);

            var ceiling = new GameObject("Ceiling").AddComponent<BoxCollider>();
            // A box centred at y = 2 sits over the player, so standing up is stopped partway and
            // the height below stays between 1.2 and 1.5.
            ceiling.center = new Vector3(0, 2f, 0);
            Release("Crouch");
            Engine.Run(1f);
            Assert.True(Player.IsCrouched);
            Assert.InRange(Body.height, 1.2f, 1.5f);
            // With the ceiling gone the stand resumes and ends at the full height of 2.
            Object.Destroy(ceiling);
            Engine.Run(1f);
            Assert.False(Player.IsCrouched);
            Assert.Equal(2f, Body.height);
        }

        [Fact]
        public void CrouchingWhileSprintingSlidesAndTheSlideEnds()
        {
            scene.Actions["Move"].Set(new Vector2(0, 1));
            Press("Sprint");
            // Two seconds of forward sprint first, so the crouch below starts a slide instead of a
            // plain crouch.
            Engine.Run(2f);
            Press("Crouch");
            Engine.Run(0.3f);
            Assert.True(Player.IsSliding);
            // While sliding the body shrinks to 0.6, lower than the plain crouch height of 1.
            Assert.Equal(0.6f, Body.height, 3);
            Engine.Run(1f);
            Assert.False(Player.IsSliding);
            // Within a second the slide is over, but crouch is still held, so the player is left
            // crouching.
            Assert.True(Player.IsCrouched);
        }

        [Fact]
        public void ThePlayerJumpsFromTheGroundOnlyAndLandsUnderGravity()
        {
            int jumps = 0, airs = 0, landings = 0;
            Player.OnJump.AddListener(() => jumps++);
            Player.OnAir.AddListener(() => airs++);
            Player.OnLanding.AddListener(() => landings++);
            Press("Jump");
            Engine.Run(0.3f);
            // 0.3 s after the press the player is between 0.5 and 1.5 above the ground and off it.
            Assert.InRange(Player.transform.position.y, 0.5f, 1.5f);
            Assert.False(Player.IsGrounded);
            Release("Jump");
            Engine.Step(Frame);
            // A new press while airborne must not start a second jump, which the counts of one
            // each below prove.
            Press("Jump");
            Engine.Run(1.2f);
            Assert.Equal((1, 1, 1), (jumps, airs, landings));
            Assert.True(Player.IsGrounded);
            // Gravity brings the player back to the ground at exactly y = 0 within 1.2 s.
            Assert.Equal(0f, Player.transform.position.y);
        }

        [Fact]
        public void CrouchIsHeldOrToggledAndTheCancelsTurnTheOtherActionOff()
        {
            Press("Crouch");
            Engine.Step(Frame);
            // In the default held mode the pressed flag and the device value both follow the
            // button exactly.
            Assert.True(Input.IsCrouchInputPressed && Input.CrouchInputDeviceValue.IsOn);
            Release("Crouch");
            Engine.Step(Frame);
            Assert.False(Input.IsCrouchInputPressed || Input.CrouchInputDeviceValue.IsOn);

            // Switching both crouch and sprint to toggle mode means a press flips the state and a
            // release does nothing.
            Engine.SetField(scene.InputData, "toggleCrouchInput", true);
            Engine.SetField(scene.InputData, "toggleSprintInput", true);
            Press("Sprint");
            Engine.Step(Frame);
            Release("Sprint");
            Engine.Step(Frame);
            // The sprint toggle stays on after its button is released.
            Assert.True(Input.IsSprintInputPressed);
            Press("Crouch");
            Engine.Step(Frame);
            Release("Crouch");
            Engine.Run(0.5f);
            Assert.True(Input.IsCrouchInputPressed && Player.IsCrouched);
            // Turning crouch on turned the sprint toggle off.
            Assert.False(Input.IsSprintInputPressed);
            Press("Crouch");
            Engine.Step(Frame);
            // A second crouch press turns the crouch toggle off.
            Assert.False(Input.IsCrouchInputPressed);
            Release("Crouch");
            Engine.Step(Frame);
            Press("Crouch");
            Engine.Run(0.5f);
            Assert.True(Player.IsCrouched);

            // Sprinting forward turns an active crouch off, the reverse of the cancel checked
            // above.
            scene.Actions["Move"].Set(new Vector2(0, 1));
            Press("Sprint");
            Engine.Run(1f);
            Assert.True(Player.IsSprinting);
            Assert.False(Input.IsCrouchInputPressed || Player.IsCrouched);
        }

        [Fact]
        public void TheMoveDeadzoneRescalesTheStick()
        {
            Engine.SetField(scene.InputData, "moveDeadzoneMin", 0.2f);
            Engine.SetField(scene.InputData, "moveDeadzoneMax", 0.8f);
            // The expected values fit a linear rescale between the deadzone bounds: 0.1 is below
            // 0.2 and gives 0, (0.5 − 0.2) / (0.8 − 0.2) = 0.5, and 0.9 is above 0.8 and is
            // clamped to 1.
            var expected = new Dictionary<float, float> { [0.1f] = 0f, [0.5f] = 0.5f, [0.9f] = 1f };
            foreach (var (stick, move) in expected)
            {
                scene.Actions["Move"].Set(new Vector2(stick, 0));
                Engine.Step(Frame);
                Assert.Equal(move, Input.MoveValue.x, 4);
                // A stick pointing along +x reports an angle of 90°, and a zeroed stick reports 0.
                Assert.Equal(move > 0 ? 90f : 0f, Input.MoveValueAngle, 2);
            }
        }

        [Fact]
        public void AHeldActionBlocksThePressesItsBlockerLists()
        {
            var jump = scene.Actions["Jump"];
            var sprint = scene.Actions["Sprint"];
            var blocker = new InputActionBlocker();
            // The blocker says that while sprint is held, jump presses are ignored.
            Engine.SetField(blocker, "action", InputActionReference.Create(sprint));
            Engine.SetField(blocker, "blockedActions", new List<InputActionReference> { InputActionReference.Create(jump) });
            scene.InputData.ActionBlockers.Add(blocker);
            // The first argument is the action being checked and the second is the one held, so
            // the rule only works one way.
            Assert.True(scene.InputData.IsActionBlocked(jump, sprint));
            Assert.False(scene.InputData.IsActionBlocked(sprint, jump));
            Assert.Equal(new[] { jump }, scene.InputData.GetBlockedActions(sprint));

            int jumps = 0;
            Player.OnJump.AddListener(() => jumps++);
            Press("Sprint");
            // Both are pressed in the same frame with sprint held, so the jump press is dropped.
            Press("Jump");
            Engine.Step(Frame);
            Release("Sprint");
            Release("Jump");
            Engine.Step(Frame);
            Assert.Equal(0, jumps);
            // Once sprint is released, the same jump press works.
            Press("Jump");
            Engine.Step(Frame);
            Assert.Equal(1, jumps);
        }
    }
}
