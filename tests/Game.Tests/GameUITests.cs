/*
 * Runs a full built scene with F1 and checks that the display shows the round state text, fills
 * the clock as time passes and moves the progress slider to the game's own progress.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GameUITests : EngineTest
    {
        [Fact]
        public void TheDisplayFollowsTheRoundsStateProgressAndClock()
        {
            var scene = GameScene.Build();
            Engine.Step(1f / 60f);
            Engine.PressKey(KeyCode.F1);
            Engine.Run(6f);
            Assert.Equal("GameLoopGoing", scene.Display.GameStateText.text);
            // After 6 s of the round the clock's fill is expected to be 0.1, to two decimals.
            Assert.Equal(0.1f, scene.Display.ClockImage.fillAmount, 2);

            var vegetoid = Object.FindObjectsOfType<Vegetoid>()[0];
            vegetoid.ReturnPooledObjectBackToPool();
            // The 2 s run after the return gives the display time to update before the slider is
            // compared with GetTotalGenocideProgress.
            Engine.Run(2f);
            Assert.Equal(scene.GameFlow.GetTotalGenocideProgress(), scene.Display.ProgressSlider.BaseSlider.value, 3);
            Assert.True(scene.Display.ProgressSlider.BaseSlider.value > 0f);

            Engine.PressKey(KeyCode.F1);
            Engine.Step(1f / 60f);
            Assert.Equal("Ended", scene.Display.GameStateText.text);
        }
    }
}
