using UnityEngine;
using Xunit;

// The engine stand-in keeps static state (scene, time, input), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Every test starts from a reset engine.</summary>
    public abstract class EngineTest
    {
        protected EngineTest()
        {
            Engine.Reset();
        }
    }
}
