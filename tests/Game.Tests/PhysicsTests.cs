/*
 * Checks physics behaviour on objects built in code. A PhysicsFollower tracks a target transform,
 * turns the short way and rests there. Its LetGo hands on the averaged hand speed and its Throw
 * pushes along the throw vector. CollisionEvents passes only hard hits and every exit, and a
 * pooled vegetoid takes impact particles from the pool on its first hard hit of each activation.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    public class PhysicsTests : EngineTest
    {
        private static PhysicsFollower NewFollower()
        {
            var follower = new GameObject("Body").AddComponent<PhysicsFollower>();
            // Keyframes (0,0) and (1,1), both with tangents of 1, make a straight line, so the
            // response equals its input on 0..1; the private field is set by reflection.
            Engine.SetField(follower, "forceResponseCurve", new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1)));
            return follower;
        }

        [Fact]
        public void TheFollowerMovesToItsTargetAndTurnsTheShortWay()
        {
            var follower = NewFollower();
            var body = follower.GetComponent<Rigidbody>();
            var target = new GameObject("Hand").transform;
            target.position = new Vector3(1, 2, 3);
            // A yaw of 270° equals -90°, so the short way turns with negative angular velocity
            // around y.
            target.rotation = Quaternion.Euler(0, 270, 0);

            follower.Follow(target);
            Engine.Step(Time.fixedDeltaTime);
            Assert.True(body.angularVelocity.y < 0f);
            Assert.False(body.useGravity);
            Assert.True(Vector3.Distance(target.position, follower.transform.position) < 0.01f);

            // Once on the target's rotation, the body rests there.
            Engine.Run(0.5f);
            for (int i = 0; i < 10; i++)
            {
                Engine.Step(Time.fixedDeltaTime);
                (target.rotation * Quaternion.Inverse(follower.transform.rotation)).ToAngleAxis(out float angle, out _);
                // ToAngleAxis can report a tiny rotation as an angle near 360°, so the smaller of
                // angle and 360 - angle is checked.
                Assert.True(System.Math.Min(angle, 360f - angle) < 1f, $"off by {angle}");
            }
        }

        [Fact]
        public void LetGoHandsOnTheHandMovementAveragedOverTheWindowAndThrowPushesAlongTheThrowVector()
        {
            var follower = NewFollower();
            var body = follower.GetComponent<Rigidbody>();
            var target = new GameObject("Hand").transform;
            float thrown = -1f;
            follower.Thrown += power => thrown = power;

            follower.Follow(target);
            Engine.Run(0.05f);
            target.position = new Vector3(0, 0, 1);
            Engine.Run(0.08f);
            follower.LetGo();
            // Samples 0 and 1 per 0.1 s: the average is 0.5.
            Assert.Equal(0.5f, thrown, 3);
            Assert.True(body.useGravity);

            // Samples 0, 0.01, ..., 0.14: the window of 10 holds the last ten, 0.05 to 0.14.
            follower.Follow(target);
            Engine.Run(0.05f);
            for (int i = 1; i < 15; i++)
            {
                target.position += new Vector3(0.01f * i, 0, 0);
                Engine.Run(0.1f);
            }
            follower.LetGo();
            // The last ten samples are 0.05 to 0.14; they add up to 0.95, and 0.95 / 10 = 0.095.
            Assert.Equal(0.095f, thrown, 3);

            follower.Follow(target);
            for (int i = 0; i < 30; i++)
            {
                target.position += new Vector3(0.05f, 0, 0);
                Engine.Step(Frame);
            }
            var before = body.velocity;
            var throwVector = follower.GetThrowVector;
            // Before the throw, the throw vector points the same way as the body's current
            // velocity.
            Assert.Equal(before.normalized, throwVector.normalized);
            follower.Throw();
            Assert.True(body.useGravity);
            // The hand moved +x by 0.05 each frame, so the throw is expected to raise the x
            // velocity.
            Assert.True(body.velocity.x > before.x);
        }

        [Fact]
        public void CollisionEventsPassHardHitsFirstContactAndEveryExit()
        {
            var events = new GameObject("Thing").AddComponent<CollisionEvents>();
            var contacts = new List<ContactPoint>();
            int ends = 0;
            events.OnCollisionStart.AddListener(contacts.Add);
            events.OnCollisionEnd.AddListener(() => ends++);
            var first = new ContactPoint(new Vector3(1, 0, 0), Vector3.up);

            events.gameObject.SendMessage("OnCollisionEnter", new Collision(new Vector3(0, 9.9f, 0), first));
            // An impulse of 9.9 is not a hard hit, but the 10 at the next enter is, so the
            // threshold lies between them.
            Assert.Empty(contacts);
            events.gameObject.SendMessage("OnCollisionExit", new Collision(Vector3.zero));
            events.gameObject.SendMessage("OnCollisionEnter", new Collision(new Vector3(0, 10f, 0), first, new ContactPoint(Vector3.zero, Vector3.down)));
            // Only the first contact of the hard hit is passed on, though that collision carries
            // two.
            Assert.Equal(first.point, Assert.Single(contacts).point);
            events.gameObject.SendMessage("OnCollisionExit", new Collision(Vector3.zero));
            // Both exits count, including the one after the soft hit that raised no start event.
            Assert.Equal(2, ends);
        }

        [Fact]
        public void TheFirstHardHitOfAnActivationTakesImpactParticlesFromThePoolForTheirLifetime()
        {
            var scene = StartedScene();
            var vegetoid = scene.Pool.GetPooledObjectScript("Carrot", new PoolObjectSettings()).gameObject;
            int activations = 0;
            var activated = new UnityEvent();
            activated.AddListener(() => activations++);
            // A counting UnityEvent replaces the private onEffectActivation field by reflection so
            // that activations can be counted.
            Engine.SetField(vegetoid.GetComponent<InteractableEffects>(), "onEffectActivation", activated);
            var normal = new Vector3(1, 0, 0);
            var hit = new Collision(new Vector3(0, 20, 0), new ContactPoint(new Vector3(2, 0, 1), normal));

            vegetoid.SendMessage("OnCollisionEnter", hit);
            vegetoid.SendMessage("OnCollisionEnter", hit);
            var particles = Assert.Single(Object.FindObjectsOfType<ParticleSystem>());
            // Two hard hits in one activation give one particle object and one activation.
            Assert.Equal(1, activations);
            Assert.Equal(new Vector3(2, 0, 1), particles.transform.position);
            Assert.True(particles.transform.rotation == Quaternion.LookRotation(normal));
            Engine.Run(2.1f);
            // After 2.1 s the particles are no longer active, and FindObjectsOfType lists only
            // active objects.
            Assert.Empty(Object.FindObjectsOfType<ParticleSystem>());

            vegetoid.SetActive(false);
            // Turning the vegetoid off and on starts a new activation, so the next hard hit counts
            // again and takes the same particle instance back from the pool.
            vegetoid.SetActive(true);
            vegetoid.SendMessage("OnCollisionEnter", hit);
            Assert.Same(particles, Assert.Single(Object.FindObjectsOfType<ParticleSystem>()));
            Assert.Equal(2, activations);
        }
    }
}
