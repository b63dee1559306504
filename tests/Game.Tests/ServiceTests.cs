/*
 * Checks the shared game services: the object pool, sound banks and the sound manager, the event
 * trigger, the single managers parent with objects kept across a scene load, and the space-key
 * spawner. The pool test builds its prefab and pool by hand and follows one object from being
 * handed out, through its timed return and reset, to being reused. The other tests mostly start
 * the full scene and check singletons and logged warnings or errors, which Log captures from the
 * console.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ServiceTests : EngineTest
    {
        [Fact]
        public void ThePoolReusesReturnedObjectsPlacesThemReturnsThemOnTimeAndResetsThem()
        {
            // The pooled script sits on the prefab's root, while the resettable throwable and its
            // follower sit on a child, so the reset has to reach components below the root.
            var prefab = Engine.Prefab("Throwable");
            var part = GameScene.Child(prefab, "Part");
            prefab.AddComponent<PooledObject>();
            var resettable = part.AddComponent<VegetoidThrowable>();
            resettable.follower = part.AddComponent<PhysicsFollower>();
            resettable.rigidbody = part.GetComponent<Rigidbody>();
            var pool = new GameObject("PoolManager").AddComponent<PoolManager>();
            Engine.SetField(pool, "poolPrefabs", new List<PoolPrefab> { GameScene.PoolPrefab("throwable", prefab) });

            var rotation = Quaternion.Euler(0, 90, 0);
            // Settings give a position, a rotation and a one-second timer after which the object
            // goes back to the pool by itself.
            var first = pool.GetPooledObjectScript("throwable", new PoolObjectSettings { positionToSet = new Vector3(1, 2, 3), rotationToSet = rotation, timeBeforeReturningToPool = 1f });
            Assert.Equal(new Vector3(1, 2, 3), first.transform.position);
            Assert.True(first.transform.rotation == rotation);
            var follower = first.GetComponentsInChildren<PhysicsFollower>()[0];
            // Disabling the follower gives the return a change to undo, checked after the timer
            // fires.
            follower.enabled = false;
            // While the first object is still out, a second request must produce a different
            // instance.
            Assert.NotSame(first, pool.GetPooledObjectScript("throwable", new PoolObjectSettings()));

            Engine.Run(0.9f);
            Assert.True(first.gameObject.activeSelf);
            Engine.Run(0.2f);
            // At 0.9 s the object is still out, and by 1.1 s the timer has returned and
            // deactivated it.
            Assert.False(first.gameObject.activeSelf);
            // The return ran the throwable's reset, which turned the follower back on.
            Assert.True(follower.enabled);

            first.ReturnPooledObjectBackToPool();
            var reused = pool.GetPooledObjectScript("throwable", new PoolObjectSettings { positionToSet = new Vector3(4, 0, 0) });
            Assert.Same(first, reused);
            Assert.True(reused.gameObject.activeSelf);
            Assert.Equal(new Vector3(4, 0, 0), reused.transform.position);
            // The default settings here did not replace the rotation set on the first request.
            Assert.True(reused.transform.rotation == rotation);
            Assert.NotSame(first, pool.GetPooledObjectScript("throwable", new PoolObjectSettings()));

            // An unknown key gives null and logs an error instead of throwing.
            string log = Log(() => Assert.Null(pool.GetPooledObjectScript("nothing", new PoolObjectSettings())));
            Assert.Contains("Error", log);
        }

        [Fact]
        public void ABankGivesNullWhenEmptyItsOneEntryOrAnyEntry()
        {
            var bank = GameScene.Bank("Yell");
            Assert.Null(bank.GetRandomSoundEffect());
            bank = GameScene.Bank("Yell", "a");
            Assert.Same(bank.soundEffectList[0], bank.GetRandomSoundEffect());
            bank = GameScene.Bank("Yell", "a", "b", "c");
            // A hundred draws from three entries are expected to hit all three.
            var picked = Enumerable.Range(0, 100).Select(_ => bank.GetRandomSoundEffect()).Distinct();
            Assert.Equal(3, picked.Count());
        }

        [Fact]
        public void TheSoundManagerPlaysTheNamedBankAtItsVolumeAndWarnsWhenNothingCanPlay()
        {
            var scene = StartedScene();
            SoundEffectManager.instance.PlaySoundEffectBank("Splat");
            // The Splat bank's clip is played on the scene's effect source at the bank's volume of
            // 0.8.
            Assert.Equal("splat", scene.EffectSource.clip.name);
            Assert.Equal(0.8f, scene.EffectSource.volume);
            Assert.True(scene.EffectSource.isPlaying);

            scene.EffectSource.Stop();
            var log = Log(() => SoundEffectManager.instance.PlaySoundEffectBank("Unknown"));
            // The Splat bank is swapped for one with no clips, so the second call has nothing to
            // play.
            Engine.SetField(scene.Sounds, "soundEffectBanks", new List<SoundEffectBankData> { GameScene.Bank("Splat") });
            log += Log(() => SoundEffectManager.instance.PlaySoundEffectBank("Splat"));
            // Splitting on "Warning" and subtracting one counts its occurrences: one for the
            // unknown name and one for the empty bank.
            Assert.Equal(2, log.Split("Warning").Length - 1);
            Assert.False(scene.EffectSource.isPlaying);
        }

        [Fact]
        public void TheEventTriggerFiresOnEveryEnableAndOnTrigger()
        {
            var go = new GameObject("Trigger");
            // Added while inactive, so adding the component alone does not fire the event.
            go.SetActive(false);
            var trigger = go.AddComponent<EventTrigger>();
            int fired = 0;
            trigger.eventToTrigger.AddListener(() => fired++);
            go.SetActive(true);
            go.SetActive(false);
            go.SetActive(true);
            trigger.Trigger();
            // Two enables plus the explicit trigger make 3.
            Assert.Equal(3, fired);
        }

        [Fact]
        public void OneManagersParentLivesAndMarkedObjectsOutliveASceneLoad()
        {
            var scene = StartedScene();
            var managers = scene.GameFlow.transform.parent.gameObject;
            // A second managers parent, carrying its own UI manager, is added next to the one the
            // scene already has.
            var second = new GameObject("Managers").AddComponent<ManagersParent>();
            var secondUI = second.gameObject.AddComponent<UIManager>();
            Engine.Step(Frame);
            // Unity's overloaded == reports the duplicate as null once it has been destroyed at
            // the end of the frame.
            Assert.True(second == null);
            Assert.Same(managers.GetComponent<ManagersParent>(), ManagersParent.Instance);
            // The UI manager on the duplicate did not take over as the instance either.
            Assert.NotSame(secondUI, UIManager.Instance);

            var kept = new GameObject("Kept").AddComponent<DontDestroyOnLoad>();
            Engine.LoadScene();
            Assert.True(kept != null);
            Assert.True(managers != null);
            Assert.True(scene.GameFlow != null);
            // The zone and the player were only in the loaded scene, so they are gone.
            Assert.True(scene.Zone == null);
            Assert.True(scene.Player == null);
        }

        [Fact]
        public void SpacePressesAlternateBetweenSpawningAThrowableAtTheFirstOnesStartAndDestroyingIt()
        {
            var scene = StartedScene();
            var first = scene.Tester.Vegetoid;
            var start = first.transform.position;
            // Moving the first vegetoid shows that the spawn point is its recorded start, not
            // where it is now.
            first.transform.position += Vector3.up;

            Engine.PressKey(KeyCode.Space);
            Engine.Step(Frame);
            var spawned = scene.Tester.Vegetoid;
            Assert.NotSame(first, spawned);
            Assert.Equal(start, spawned.transform.position);
            Engine.PressKey(KeyCode.Space);
            Engine.Step(Frame);
            // The second press destroys the spawned object instead of making another.
            Assert.True(spawned == null);
            Engine.PressKey(KeyCode.Space);
            Engine.Step(Frame);
            Assert.Equal(start, scene.Tester.Vegetoid.transform.position);
        }
    }
}
