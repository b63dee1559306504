/*
 * Builds the soft-body vegetoid from a test prefab and checks how its eight bone spheres are
 * joined by springs, shown as lines, torn down again, made to yell and splat, dissolved, and
 * tossed. NewSoftBody gives each test a fresh instance with its own yelling and splat banks. The
 * toss test goes through the throwable, which builds the soft body and pushes every one of its
 * bodies.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SoftBodyTests : EngineTest
    {
        private static VegetoidSoftBody NewSoftBody()
        {
            // The yelling bank holds one clip named "yell" and the splat bank one named "splat",
            // which the clip-name checks below rely on.
            var prefab = GameScene.SoftBody("SoftBody", GameScene.Bank("Yelling", "yell"), GameScene.Bank("Splat", "splat"));
            return Object.Instantiate(prefab).GetComponent<VegetoidSoftBody>();
        }

        [Fact]
        public void CreateSoftbodyJoinsTheEightBonesWithSixteenSpringsInOrderThenTheExtraJointsAndYells()
        {
            var softBody = NewSoftBody();
            softBody.Damper = 0.5f;
            softBody.CreateSoftbody();

            Assert.Equal(8, softBody.myBodies.Count);
            Assert.Equal(softBody.FrontTopLeft.GetComponent<Rigidbody>(), softBody.myBodies[0]);
            Assert.NotNull(softBody.BackBottomLeft.GetComponent<SphereCollider>());
            // 17 springs: 16 among the eight bones, then one per extra joint, and the prefab has
            // one.
            Assert.Equal(17, softBody.mySprings.Count);
            void Spring(int index, GameObject from, GameObject to)
            {
                Assert.Same(from, softBody.mySprings[index].gameObject);
                Assert.Same(to.GetComponent<Rigidbody>(), softBody.mySprings[index].connectedBody);
                Assert.Equal(softBody.Spring, softBody.mySprings[index].spring);
                Assert.Equal(softBody.Damper, softBody.mySprings[index].damper);
            }
            Spring(0, softBody.FrontTopLeft, softBody.FrontBottomLeft);
            // The indices pin down the order: the springs of each bone come together, starting
            // with the front top left bone.
            Spring(4, softBody.FrontTopLeft, softBody.BackBottomRight);
            Spring(9, softBody.FrontTopRight, softBody.BackTopRight);
            Spring(15, softBody.BackBottomLeft, softBody.FrontBottomLeft);
            // The extra joint's spring comes after all 16 bone springs.
            Spring(16, softBody.ExtraJointsToConnect[0].PrimaryBone, softBody.ExtraJointsToConnect[0].ConnectedBone);
            Assert.True(softBody.YellingSource.isPlaying);
            Assert.Equal("yell", softBody.YellingSource.clip.name);

            // Each spring shows a line whose two ends follow its two bones.
            softBody.BackBottomLeft.transform.position += Vector3.up;
            // One frame lets the line update after the bone has moved.
            Engine.Step(Frame);
            var line = softBody.FrontTopLeft.GetComponentsInChildren<Softbody.SpringLine>().First(l => l.to == softBody.FrontBottomLeft.transform);
            // Point 1 of the line is its far end and now matches the moved bone.
            Assert.Equal(softBody.FrontBottomLeft.transform.position, line.GetComponent<LineRenderer>().GetPosition(1));
        }

        [Fact]
        public void ResetSettingsRemovesSpringsAndBodiesAndPutsTheBonesBack()
        {
            var softBody = NewSoftBody();
            var start = softBody.BackTopRight.transform.localPosition;
            softBody.CreateSoftbody();
            // Half a second of physics moves the bone, so the reset below has a position to
            // restore.
            Engine.Run(0.5f);
            Assert.NotEqual(start, softBody.BackTopRight.transform.localPosition);

            softBody.ResetSettings();
            // Destroyed components only disappear at the end of a frame, hence this step before
            // the checks.
            Engine.Step(Frame);
            Assert.Empty(softBody.mySprings);
            Assert.Empty(softBody.myBodies);
            Assert.Null(softBody.BackTopRight.GetComponent<SpringJoint>());
            Assert.Null(softBody.BackTopRight.GetComponent<Rigidbody>());
            Assert.Null(softBody.BackTopRight.GetComponent<SphereCollider>());
            // The local position is the one recorded before the soft body was built.
            Assert.Equal(start, softBody.BackTopRight.transform.localPosition);
        }

        [Fact]
        public void PlaySplatterSoundPlaysASplatClip()
        {
            var softBody = NewSoftBody();
            softBody.PlaySplatterSound();
            Assert.Equal("splat", softBody.SplatSource.clip.name);
            Assert.True(softBody.SplatSource.isPlaying);
        }

        [Fact]
        public void TheDissolverFadesTheRenderersAlongItsCurve()
        {
            var dissolver = NewSoftBody().GetComponent<VegetoidDissolver>();
            Engine.Run(dissolver.TimeToDissolve / 4f);
            // A quarter of the dissolve time gives curve time 0.25, and the first renderer's alpha
            // must match the curve there to two decimals.
            Assert.Equal(dissolver.DissolveCurve.Evaluate(0.25f), dissolver.renderersToDissolveFor[0].material.color.a, 2);
        }

        [Fact]
        public void TossMeMakesTheSoftBodyPushesEveryBodyAndResetTurnsTheFollowerBackOn()
        {
            var throwable = Object.Instantiate(GameScene.TestThrowable(GameScene.Bank("Yelling", "yell"), GameScene.Bank("Splat", "splat"))).GetComponent<VegetoidThrowable>();
            throwable.TossMe(new Vector3(1, 0, 0));

            Assert.False(throwable.follower.enabled);
            // The throwable's own body is made kinematic while the soft body takes the motion.
            Assert.True(throwable.rigidbody.isKinematic);
            Assert.Equal(8, throwable.softBodyScript.myBodies.Count);
            var push = new Vector3(1, 0, 0) * throwable.ThrowForceMultiplier;
            // Each body's x velocity equals force × fixed step ÷ mass; for example, a multiplier
            // of 10, a 0.02 s step and a mass of 2 would give 0.1.
            Assert.All(throwable.softBodyScript.myBodies, b => Assert.Equal(push.x * Time.fixedDeltaTime / b.mass, b.velocity.x, 4));

            throwable.ResetSettings();
            Assert.True(throwable.follower.enabled);
        }
    }
}
