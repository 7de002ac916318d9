using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Blaze.Tests
{
    /// <summary>
    /// Each test starts from an empty scene, as a new run of the player does.
    /// </summary>
    public abstract class Scene : IDisposable
    {
        protected Scene()
        {
            EngineLoop.Reset();
        }

        public void Dispose()
        {
            EngineLoop.Reset();
        }

        protected static void Frames(int count, float deltaTime = 0.1f)
        {
            for (int i = 0; i < count; i++)
                EngineLoop.Frame(deltaTime);
        }
    }
}
