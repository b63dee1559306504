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
            var scene = GameScene.Build();
            int started = 0;
            scene.GameFlow.onGameStart.AddListener(() => started++);
            Engine.Step(1f / 60f);

            Engine.PressKey(KeyCode.F1);
            Engine.Step(1f / 60f);
            Assert.Equal(GameState.GameLoopGoing, scene.GameFlow.CurrentGameState);
            Assert.Equal(1, started);
            var spawned = Object.FindObjectsOfType<Vegetoid>();
            Assert.InRange(spawned.Length, 3, 6);

            Engine.PressKey(KeyCode.F1);
            Engine.Step(1f / 60f);
            Assert.Equal(GameState.Ended, scene.GameFlow.CurrentGameState);
            Assert.Empty(Object.FindObjectsOfType<Vegetoid>());
            Assert.All(spawned, v => Assert.False(v.gameObject.activeSelf));
        }

        [Fact]
        public void ATimedRoundEndsByItselfAfterRoundTime()
        {
            var scene = GameScene.Build();
            scene.GameFlow.RoundTime = 1f;
            Engine.Step(1f / 60f);
            Engine.PressKey(KeyCode.F1);
            Engine.Run(0.9f);
            Assert.Equal(GameState.GameLoopGoing, scene.GameFlow.CurrentGameState);
            Engine.Run(0.2f);
            Assert.Equal(GameState.Ended, scene.GameFlow.CurrentGameState);
        }
    }
}
