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

        // Builds the scene as the start does (MainController's Awake runs; its Start comes with the first frame); in
        // debug mode as the start's setting GAME_DEBUG_MODE gives it.
        public Game Start(bool debugMode = false)
        {
            Environment.SetEnvironmentVariable("GAME_DEBUG_MODE", debugMode ? "1" : null);
            Example.SceneBuilder.Start();
            return this;
        }

        // A new game whose tutorial is over, as a developer ends it through the debug panel's tutorial tester.
        public Game StartPastTutorial()
        {
            Start(true);
            Frames(1);
            PickTutorialStep(TutorialStep.Completed);
            return this;
        }

        // The debug panel's tutorial tester: the developer opens the panel, picks the step in its list and closes it.
        public void PickTutorialStep(TutorialStep step)
        {
            Input.Click("btn_debug_panel");
            Input.Click("stepSelector");
            Input.Click("Item " + (int)step + ": " + step);
            Input.Click("pnDebug/btn_close");
        }

        // The player's clicks, drags and keys, as the start reads them.
        public Example.Commands Input => input ??= new Example.Commands(Console.Out);
        Example.Commands input;

        public void Frames(int n) { for (int i = 0; i < n; i++) Player.Frame(); }

        // Runs frames until the condition holds, at most maxFrames; true if it did.
        public bool Until(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !done(); i++) Player.Frame();
            return done();
        }

        // Errors and exceptions other than the Windows-only calls (user32/kernel32), which fail on this machine.
        public List<string> GameErrors => Errors.FindAll(e => !e.Contains("user32") && !e.Contains("kernel32"));

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Player.Reset();
        }
    }
}
