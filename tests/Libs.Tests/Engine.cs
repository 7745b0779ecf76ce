using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Libs.Tests
{
    /// <summary>A fresh engine stand-in for each test: no objects, clock at 0, an empty data folder.</summary>
    static class Engine
    {
        public static string Fresh()
        {
            EngineLoop.Reset();
            string path = Path.Combine(Path.GetTempPath(), "AllalorLibsTests", Guid.NewGuid().ToString("N"));
            Application.SetPersistentDataPath(path);
            return path;
        }
    }
}
