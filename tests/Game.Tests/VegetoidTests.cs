/*
 * Plays through the vegetoid's life: taken into the hand with F2, following the hand, then dropped
 * by a weak throw or flung by a strong one. TakeTestThrowable presses F2 and returns the only
 * vegetoid in the InHand state. The tests then move the scene's hand or hold it still and call
 * LetGo, and check the vegetoid's state and physics, its sounds, the soft body it spawns and the
 * game flow's progress.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class VegetoidTests : EngineTest
    {
        private static Vegetoid TakeTestThrowable(GameScene scene)
        {
            Engine.PressKey(KeyCode.F2);
            Engine.Step(Frame);
            // Single fails the test unless exactly one vegetoid is held.
            return Object.FindObjectsOfType<Vegetoid>().Single(v => v.CurrentState == VegetoidState.InHand);
        }

        [Fact]
        public void F2PutsAPooledThrowableInTheHandThatFollowsItGruntsAndYellsLater()
        {
            var scene = StartedScene();
            int pickups = 0;
            scene.GameFlow.pickup.AddListener(() => pickups++);

            var vegetoid = TakeTestThrowable(scene);
            Assert.Equal(1, pickups);
            Assert.Equal(scene.Hand.position, vegetoid.transform.position);
            // Taking it plays a grunt on the shared effect source.
            Assert.Equal("grunt", scene.EffectSource.clip.name);
            Assert.True(scene.EffectSource.isPlaying);

            scene.Hand.position += new Vector3(1, 1, 0);
            Engine.Run(0.1f);
            // The vegetoid catches up with the moved hand to within 0.01 in 0.1 s.
            Assert.True(Vector3.Distance(scene.Hand.position, vegetoid.transform.position) < 0.01f);
            Assert.False(vegetoid.YellingSource.isPlaying);
            Engine.Run(0.15f);
            // The yell begins between 0.1 and 0.25 s after pickup and loops while held.
            Assert.True(vegetoid.YellingSource.isPlaying);
            Assert.True(vegetoid.YellingSource.loop);
        }

        [Fact]
        public void AWeakThrowDropsTheVegetoidFreeWithItsColliderOnAndGravity()
        {
            var scene = StartedScene();
            var vegetoid = TakeTestThrowable(scene);
            // The hand is held still, so the release below counts as weak.
            Engine.Run(0.3f);

            vegetoid.PhysicsFollower.LetGo();
            Assert.Equal(VegetoidState.Free, vegetoid.CurrentState);
            Assert.True(vegetoid.MainCollider.enabled);
            Assert.True(vegetoid.MainRigidBody.useGravity);
            Assert.False(vegetoid.MainRigidBody.isKinematic);
            // The yell stops looping once the vegetoid is free.
            Assert.False(vegetoid.YellingSource.loop);
            Assert.True(vegetoid.gameObject.activeSelf);
        }

        [Fact]
        public void AStrongThrowMakesAPushedSoftBodyThatDissolvesAndReturnsTheVegetoidSoProgressRises()
        {
            var scene = StartedScene();
            Engine.PressKey(KeyCode.F1);
            // F1 is pressed before taking the throwable.
            Engine.Step(Frame);
            var vegetoid = TakeTestThrowable(scene);
            for (int i = 0; i < 15; i++)
            {
                // Moving 0.1 up and 0.1 forward per 1/60 s frame gives the hand a speed of 6 per
                // second along each of y and z.
                scene.Hand.position += new Vector3(0, 0.1f, 0.1f);
                Engine.Step(Frame);
            }

            vegetoid.PhysicsFollower.LetGo();
            Assert.Equal(VegetoidState.Free, vegetoid.CurrentState);
            // A strong throw deactivates the vegetoid, raises the progress and leaves a soft body
            // to carry the motion.
            Assert.False(vegetoid.gameObject.activeSelf);
            Assert.True(scene.GameFlow.GetTotalGenocideProgress() > 0f);
            var softBody = Object.FindObjectsOfType<VegetoidSoftBody>().Single(s => s.name == "SoftBody(Clone)");
            Assert.Equal(8, softBody.myBodies.Count);
            // Every body of the soft body keeps the throw's upward and forward motion.
            Assert.All(softBody.myBodies, b => Assert.True(b.velocity.z > 0f && b.velocity.y > 0f));

            Engine.Run(vegetoid.TimeToDissolve + 0.1f);
            // The soft body is gone once the dissolve time has passed.
            Assert.True(softBody == null);
        }
    }
}
