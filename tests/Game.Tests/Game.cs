// Test helpers: one engine per test process, so tests run one at a time, each on a fresh engine with its own
// save folder, and the logs of the run are captured.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class Game : IDisposable
    {
        public readonly List<string> Logs = new List<string>();
        public readonly List<string> Errors = new List<string>();
        readonly string dataPath;

        public Game()
        {
            Player.Reset();
            dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataPath);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
            Application.logMessageReceived += OnLog;
        }

        void OnLog(string message, string stackTrace, LogType type)
        {
            Logs.Add(message);
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) Errors.Add(message);
        }

        public void Frames(int n) { for (int i = 0; i < n; i++) Player.Frame(); }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Player.Reset();
        }
    }
}
