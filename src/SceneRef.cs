// Paths of scene objects looked up by name.
public static class SceneRef
{
    public static class TouchController
    {
        // The canvas child whose x position is kept clear of the off-screen arrows (the top UI strip).
        public const string NormalController = "SceneUI/uISceneTop";
    }
}
