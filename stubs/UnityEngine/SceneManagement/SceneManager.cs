// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager and Scene: LoadScene (by name or build index) asks
// the host loop to load at the end of the frame: every scene object not marked DontDestroyOnLoad is destroyed and
// the builder that the host registered for that scene (UnityEngine.Host.Player.RegisterScene) makes the new one.
using UnityEngine.Host;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string name;
        internal int index;
        internal Scene(string name, int index) { this.name = name; this.index = index; }

        public int buildIndex => index;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => Player.activeScene;
        public static void LoadScene(string sceneName) => Player.pendingScene = sceneName;
        public static void LoadScene(int sceneBuildIndex) => Player.pendingScene = Player.SceneName(sceneBuildIndex);
    }
}
