// Builds the scene that Unity would load for this game: the objects and components that the scene file lists,
// wired as the inspector wires them. Registered with the host so that SceneManager.LoadScene builds it again.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Host;

namespace Example
{
    public static class SceneBuilder
    {
        public const string SceneName = "GameScene";

        // Registers the scene and loads it, as the player does at launch.
        public static void Start()
        {
            Player.RegisterScene(SceneName, Build);
            Player.LoadScene(SceneName);
        }

        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
        }
    }
}
