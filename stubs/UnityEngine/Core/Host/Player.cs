// Stand-in for Unity's player loop, driven by the host program and the tests (not a Unity API).
// Frame() runs one frame: time advances by DeltaTime (scaled by Time.timeScale), input edges are taken, pending
// Start calls run, then per fixed step FixedUpdate and the physics step, then Update, Invoke calls and coroutines,
// LateUpdate, deferred Destroy, WaitForEndOfFrame coroutines and a scene load asked for by SceneManager.LoadScene.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.Host
{
    public static class Player
    {
        const float DefaultDeltaTime = 1f / 30f;

        // As in Unity's player, an exception that escapes a script's own thread is logged and the game runs on.
        static Player() => System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(e =>
        {
            Debug.LogException(e);
            return true;
        });

        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static string pendingScene;
        internal static Scene activeScene = new Scene("", -1);
        static bool initializersRun;

        // Other stand-ins that keep state of their own clear it here (Reset runs it after destroying every object).
        internal static event Action Resetting;

        public static float DeltaTime { get; set; } = DefaultDeltaTime;
        public static bool QuitRequested { get; internal set; }

        // A scene that SceneManager.LoadScene can load; its build index is the order of registration.
        public static void RegisterScene(string name, Action build)
        {
            scenes.RemoveAll(s => s.name == name);
            scenes.Add((name, build));
        }

        internal static string SceneName(int buildIndex) =>
            buildIndex >= 0 && buildIndex < scenes.Count ? scenes[buildIndex].name : "#" + buildIndex;

        // Loads a registered scene now, as the player does at startup: the builder runs with messages held back,
        // then every new active object gets Awake and OnEnable (their Start comes in the next frame).
        public static void LoadScene(string name)
        {
            int index = scenes.FindIndex(s => s.name == name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            Engine.DestroyScene(true);
            activeScene = new Scene(name, index);
            if (!initializersRun) RunInitializers(scenes[index].build, true);
            Engine.deferDepth++;
            Serializer.HoldPlaceholders();
            try { scenes[index].build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                Serializer.ReleasePlaceholders();
                Engine.deferDepth--;
            }
            Engine.ActivateAll();
            if (!initializersRun) { initializersRun = true; RunInitializers(scenes[index].build, false); }
        }

        // inputEvents: the host's mouse events for this frame (OnMouseDown, pointer handlers...), sent where Unity sends
        // them: after the physics steps, before Update, with this frame's input state.
        public static void Frame(Action inputEvents = null)
        {
            Engine.Compact();
            Time.frames++;
            Time.unscaledDelta = DeltaTime;
            Time.delta = DeltaTime * Time.scale;
            Time.timeD += Time.delta;
            Time.unscaledTimeD += DeltaTime;
            Input.NextFrame();
            Engine.RunPendingStarts();
            while (Time.fixedDelta > 0f && Time.fixedTimeD + Time.fixedDelta <= Time.timeD + 1e-9)
            {
                Time.fixedTimeD += Time.fixedDelta;
                Time.inFixedStep = true;
                try
                {
                    Engine.RunPendingStarts();
                    Engine.RunUpdates(Engine.fixedUpdates, m => m.FixedUpdate);
                    PhysicsWorld.Step(Time.fixedDelta);
                }
                catch (Exception e) { Debug.LogException(e); }
                finally { Time.inFixedStep = false; }
            }
            if (inputEvents is not null)
                try { inputEvents(); }
                catch (Exception e) { Debug.LogException(e); }
            Engine.RunPendingStarts();
            Engine.RunUpdates(Engine.updates, m => m.Update);
            Invokes.Run();
            Coroutines.RunWaiting();
            Engine.RunUpdates(Engine.lateUpdates, m => m.LateUpdate);
            Engine.ProcessDestroys();
            Coroutines.RunEndOfFrame();
            Engine.ProcessDestroys();
            if (pendingScene is not null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        // What the player does on quitting: OnApplicationQuit to every active object.
        public static void Quit()
        {
            QuitRequested = true;
            Engine.Broadcast(m => m.OnApplicationQuit);
        }

        // The window gains or loses focus: OnApplicationFocus(hasFocus) to every active object.
        public static void SetFocus(bool hasFocus)
        {
            foreach (var go in new List<GameObject>(Engine.SceneObjects()))
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                {
                    if (!c.awakened || c.destroyed || c.messages.OnApplicationFocus is null) continue;
                    try { c.messages.OnApplicationFocus(c, hasFocus); }
                    catch (Exception e) { Debug.LogException(e, c); }
                }
            }
        }

        // Destroys every scene object and clears time, input, scenes, log handlers and pending work (tests call it).
        public static void Reset()
        {
            Engine.Reset();
            Serializer.Reset();
            Coroutines.Reset();
            Invokes.Reset();
            Time.Reset();
            Input.Reset();
            Random.Reseed();
            Application.Reset();
            Debug.unityLogger.logHandler = Debug.defaultHandler;
            scenes.Clear();
            pendingScene = null;
            activeScene = new Scene("", -1);
            initializersRun = false;
            QuitRequested = false;
            DeltaTime = DefaultDeltaTime;
            Resetting?.Invoke();
        }

        // For a scene builder: these fields of a component stay None (null), as an unassigned inspector field does,
        // instead of getting a blank placeholder.
        public static void KeepNull(Component component, params string[] fields)
        {
            foreach (var f in fields) Serializer.KeepNull(component, f);
        }

        // Input for the coming frame: the key goes down in the next frame and comes up in the one after.
        public static void PressKey(KeyCode key) => Input.pendingPresses.Add(key);
        public static void SetMouse(Vector3 screenPosition) => Input.mousePos = screenPosition;
        public static void SetMouseButton(int button, bool down) => Input.mouseWanted[button] = down;

        // [RuntimeInitializeOnLoadMethod] static methods of the game's assemblies, before and after the first scene.
        static List<(MethodInfo method, bool before)> initializers;

        static void RunInitializers(Action build, bool beforeSceneLoad)
        {
            initializers ??= FindInitializers(build.Method.Module.Assembly);
            foreach (var (m, before) in initializers)
            {
                if (before != beforeSceneLoad) continue;
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        static List<(MethodInfo, bool)> FindInitializers(Assembly hostAssembly)
        {
            var found = new List<(MethodInfo, bool)>();
            var stubs = typeof(Object).Assembly;
            var assemblies = new HashSet<Assembly>(AppDomain.CurrentDomain.GetAssemblies()) { hostAssembly };
            foreach (var a in new List<Assembly>(assemblies))
                foreach (var r in a.GetReferencedAssemblies())
                    if (!r.Name.StartsWith("System") && !r.Name.StartsWith("Microsoft"))
                        try { assemblies.Add(Assembly.Load(r)); } catch (Exception) { }
            foreach (var a in assemblies)
            {
                if (a == stubs || Array.Find(a.GetReferencedAssemblies(), r => r.Name == stubs.GetName().Name) is null) continue;
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t is not null); }
                foreach (var t in types)
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attr is not null && m.GetParameters().Length == 0 && !m.ContainsGenericParameters)
                            found.Add((m, attr.loadType == RuntimeInitializeLoadType.BeforeSceneLoad));
                    }
            }
            return found;
        }
    }
}
