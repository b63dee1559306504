/*
 * Drives a started game scene by key presses and direct calls to check how a round runs. F1
 * toggles a round on and off, a timed round ends after RoundTime, a zone spawns vegetoids in its
 * box and keeps them apart, and progress follows the vegetoids that go back to the pool. Each test
 * begins from StartedScene and reads messages through Log, both from the EngineTest base.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GameRoundTests : EngineTest
    {
        [Fact]
        public void F1StartsARoundAndF1AgainEndsItWithEveryVegetoidBackInThePool()
        {
            var scene = StartedScene();
            int started = 0;
            scene.GameFlow.onGameStart.AddListener(() => started++);

            // The state is checked after one Frame step, so the round has to start within the
            // frame in which the key is pressed.
            Engine.PressKey(KeyCode.F1);
            Engine.Step(Frame);
            Assert.Equal(GameState.GameLoopGoing, scene.GameFlow.CurrentGameState);
            Assert.Equal(1, started);
            var spawned = Object.FindObjectsOfType<Vegetoid>();
            // This range is the sum of the zone test's ranges: 2 to 4 carrots plus 1 to 2 of the
            // other type gives 3 to 6.
            Assert.InRange(spawned.Length, 3, 6);

            Engine.PressKey(KeyCode.F1);
            Engine.Step(Frame);
            Assert.Equal(GameState.Ended, scene.GameFlow.CurrentGameState);
            // FindObjectsOfType returns only components on active objects, so this finds none once
            // the vegetoids are pooled, and the kept array shows the same instances were
            // deactivated.
            Assert.Empty(Object.FindObjectsOfType<Vegetoid>());
            Assert.All(spawned, v => Assert.False(v.gameObject.activeSelf));
        }

        [Fact]
        public void ATimedRoundEndsByItselfAfterRoundTime()
        {
            var scene = StartedScene();
            scene.GameFlow.RoundTime = 1f;
            Engine.PressKey(KeyCode.F1);
            Engine.Run(0.9f);
            Assert.Equal(GameState.GameLoopGoing, scene.GameFlow.CurrentGameState);
            // The first run of 0.9 s stays below RoundTime, and this one brings the total to 1.1
            // s, past the limit of 1.
            Engine.Run(0.2f);
            Assert.Equal(GameState.Ended, scene.GameFlow.CurrentGameState);
        }

        [Fact]
        public void ZonesSpawnMinToMaxMinusOneOfEachTypeInsideTheBoxApart()
        {
            var scene = StartedScene();
            // Twenty rounds sample the random counts and positions, and every vegetoid is returned
            // to the pool at the end of its round.
            for (int round = 0; round < 20; round++)
            {
                var spawned = scene.Zone.SpawnVegetoidsForZone();
                var carrots = spawned.Count(v => ((Vegetoid)v).type == scene.Carrot);
                Assert.InRange(carrots, 2, 4);
                Assert.InRange(spawned.Count - carrots, 1, 2);
                var box = scene.Zone.SpawningBox.bounds;
                foreach (var vegetoid in spawned)
                {
                    var position = vegetoid.transform.position;
                    Assert.InRange(position.x, box.min.x, box.max.x);
                    Assert.InRange(position.z, box.min.z, box.max.z);
                    // Height is compared exactly with the box centre, so spawning places vegetoids
                    // at the centre's y and chooses only x and z.
                    Assert.Equal(box.center.y, position.y);
                    // Each pair is checked from both sides, so any two vegetoids closer than
                    // MinimumSpawnDistance fail the test.
                    Assert.All(spawned.Where(o => o != vegetoid), o => Assert.True(Vector3.Distance(o.transform.position, position) >= scene.Zone.MinimumSpawnDistance));
                }
                spawned.ForEach(v => v.ReturnPooledObjectBackToPool());
            }
        }

        [Fact]
        public void AZoneTooSmallForItsAmountSkipsThePositionsItCannotFind()
        {
            var scene = StartedScene();
            scene.Zone.SpawningBox.size = new Vector3(0.5f, 1, 0.5f);
            scene.Zone.VegetoidTypes[0].MinAmount = 3;
            scene.Zone.VegetoidTypes[0].MaxAmount = 4;

            // With a 0.5 by 0.5 box and at least three wanted, the call returns one vegetoid in
            // all and logs the message, so positions it cannot find are skipped.
            var log = Log(() => Assert.Single(scene.Zone.SpawnVegetoidsForZone()));
            Assert.Contains("iterated out???", log);
        }

        [Fact]
        public void ProgressIsTheShareOfThisRoundsVegetoidsThatLeftAcrossTypesAndIsLoggedDuringARound()
        {
            var scene = StartedScene();
            // Starting, ending and starting again makes progress count only the second round's
            // vegetoids, and FindObjectsOfType then sees only those active ones.
            scene.GameFlow.StartGameRound();
            scene.GameFlow.EndGameRound();
            scene.GameFlow.StartGameRound();
            var vegetoids = Object.FindObjectsOfType<Vegetoid>();
            var potato = vegetoids.First(v => v.type == scene.Potato);
            var carrot = vegetoids.First(v => v.type == scene.Carrot);
            Assert.Equal(0f, scene.GameFlow.GetTotalGenocideProgress());

            var log = Log(() => potato.ReturnPooledObjectBackToPool());
            // For example, with 5 vegetoids one return gives 0.2 and the log reads "genocide
            // progress: 20 %".
            Assert.Equal(1f / vegetoids.Length, scene.GameFlow.GetTotalGenocideProgress(), 5);
            Assert.Contains($"genocide progress: {Mathf.Round(100f / vegetoids.Length)} %", log);
            carrot.ReturnPooledObjectBackToPool();
            Assert.Equal(2f / vegetoids.Length, scene.GameFlow.GetTotalGenocideProgress(), 5);

            scene.GameFlow.EndGameRound();
            Assert.Equal(1f, scene.GameFlow.GetTotalGenocideProgress());
            Assert.DoesNotContain("genocide progress", Log(() => scene.GameFlow.UnregisterVegetoid(carrot)));
        }
    }
}
