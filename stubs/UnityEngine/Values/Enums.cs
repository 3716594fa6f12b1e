// Stand-in for Unity's small UnityEngine enums that the game names: KeyCode (the keys a player could press, with
// Unity's numbers, since the game stores them as ints and maps letter/digit/F-key ranges), SystemLanguage, FilterMode,
// ForceMode, RigidbodyConstraints, RenderTextureFormat, ParticleSystemStopBehavior, RuntimeInitializeLoadType and
// StackTraceLogType.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public enum SystemLanguage
    {
        Chinese = 6, English = 10, Japanese = 22, ChineseSimplified = 40, ChineseTraditional = 41,
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126,
    }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public enum RuntimeInitializeLoadType { AfterSceneLoad = 0, BeforeSceneLoad = 1 }

    public enum StackTraceLogType { None = 0, ScriptOnly = 1, Full = 2 }
}
