using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps static state (scene, time, input), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Every test starts from a reset engine.</summary>
    public abstract class EngineTest
    {
        protected const float Frame = 1f / 60f;

        protected EngineTest()
        {
            Engine.Reset();
        }

        /// <summary>The game's scene after its first frame, so that every Start has run.</summary>
        protected static GameScene StartedScene()
        {
            var scene = GameScene.Build();
            Engine.Step(Frame);
            return scene;
        }

        /// <summary>What the game logs while the action runs.</summary>
        protected static string Log(Action action)
        {
            var previous = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(previous);
            }
            return log.ToString();
        }
    }
}
