/*
 * Registers one system-wide Windows hotkey and hands each press to the Unity main thread, where
 * Update calls QuickHideHotkeyManager.Instance.ActivateSunIfEnabled. A background thread owns the
 * registration and runs a Win32 message loop, because a hotkey registered with no window posts
 * WM_HOTKEY to the queue of the thread that registered it. The two threads share fields: the
 * worker sets triggered and the main thread reads and clears it, while the main thread writes the
 * modifier and key caches plus hotkeyNeedsReregister and then posts a message to wake the worker.
 * Start launches the thread, and OnDisable, OnDestroy and OnApplicationQuit each stop it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;

public class GlobalHotkey : MonoBehaviour
{
    [DllImport("user32.dll")]
    private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

    [DllImport("user32.dll")]
    private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

    [DllImport("user32.dll")]
    private static extern bool PostThreadMessage(uint threadId, uint msg, IntPtr wParam, IntPtr lParam);

    [DllImport("kernel32.dll")]
    private static extern uint GetCurrentThreadId();

    [DllImport("user32.dll")]
    private static extern int GetMessage(out MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax);

    [DllImport("user32.dll")]
    private static extern bool TranslateMessage([In] ref MSG lpMsg);

    [DllImport("user32.dll")]
    private static extern IntPtr DispatchMessage([In] ref MSG lpMsg);

    /// <summary>
    /// Mirrors the Win32 MSG layout so GetMessage can fill it in place; pt stands for the POINT
    /// member as two ints kept inline by ByValArray.
    /// </summary>
    public struct MSG
    {
        public IntPtr hwnd;
        public uint message;
        public IntPtr wParam;
        public IntPtr lParam;
        public uint time;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public int[] pt;
    }

    private const int WM_HOTKEY = 0x0312;
    private const int WM_QUIT = 0x0012;
    /// <summary>
    /// Passed to every register and unregister call, and matched against wParam of incoming
    /// WM_HOTKEY messages.
    /// </summary>
    private const int HOTKEY_ID = 9000;
    private const uint MOD_NONE = 0x0000;
    private const uint MOD_ALT = 0x0001;
    private const uint MOD_CONTROL = 0x0002;
    private const uint MOD_SHIFT = 0x0004;
    private const uint MOD_WIN = 0x0008;
    private const uint MOD_NOREPEAT = 0x4000;
    /// <summary>
    /// Thread message used only to wake a blocked GetMessage after the caches change; the loop has
    /// no branch for it and simply checks hotkeyNeedsReregister on its next pass.
    /// </summary>
    private const uint WM_THREAD_REREGISTER = 0x0401;
    private IntPtr windowHandle = IntPtr.Zero;
    private Thread hotkeyThread;
    private volatile bool threadRunning = false;
    private volatile bool triggered = false;
    /// <summary>
    /// Id of the worker thread while its loop runs; it goes back to 0 when registration fails or
    /// the loop ends, and 0 means there is no queue to post to.
    /// </summary>
    private uint currentThreadId;
    private bool hotkeyRegistered = false;
    private bool hotkeyNeedsReregister = false;

    // 0x4002 = MOD_CONTROL | MOD_NOREPEAT
    private uint modifiersCache = 0x4002;

    // 0x0057 = 'W'
    private uint vcodeCache = 0x0057;

    public static GlobalHotkey Instance { get; private set; }

    private void Awake()
    {
        // 如果已经存在实例且不是当前对象，则销毁当前对象
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        windowHandle = GetWindowHandle();
        StartHotkeyThread();
    }

    void Update()
    {
        // The worker sets this volatile flag and the main thread reads it once per frame, so
        // several presses between two frames collapse into a single call.
        if (triggered)
        {
            if (QuickHideHotkeyManager.Instance != null)
            {
                QuickHideHotkeyManager.Instance.ActivateSunIfEnabled();
                Debug.Log("[GlobalHotkey] Hotkey recognized (Global).");
            }
            else
            {
                Debug.LogWarning("[GlobalHotkey] QuickHideHotkeyManager instance not found.");
            }

            // Cleared even when the manager is missing, so that press is dropped and not retried
            // on later frames.
            triggered = false;
        }
    }

    void OnDestroy()
    {
        StopHotkeyThread();
    }

    void OnApplicationQuit()
    {
        StopHotkeyThread();
    }

    void OnDisable()
    {
        StopHotkeyThread();
    }

    private IntPtr GetWindowHandle()
    {
        return System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
    }

    private void HotkeyThreadProc()
    {
        // Captured before registering so that StopHotkeyThread and the setters can post to this
        // thread's queue.
        currentThreadId = GetCurrentThreadId();

        // The first registration uses whatever the caches hold when the thread starts, by default
        // Ctrl+W with no repeat.
        if (RegisterHotKey(IntPtr.Zero, HOTKEY_ID, modifiersCache, vcodeCache))
        {
            Debug.Log("[GlobalHotkey] RegisterHotKey success.");
            hotkeyRegistered = true;
        }
        else
        {
            Debug.LogError("[GlobalHotkey] RegisterHotKey failed.");
            // Leaving with id 0 makes later posts from the setters and StopHotkeyThread skip this
            // thread.
            currentThreadId = 0;
            return;
        }

        MSG msg = new MSG();
        while (threadRunning)
        {
            // Checked before each blocking GetMessage; the message posted by a setter makes
            // GetMessage return, so control comes back here and applies the new caches.
            if (hotkeyNeedsReregister)
            {
                if (hotkeyRegistered)
                {
                    UnregisterHotKey(IntPtr.Zero, HOTKEY_ID);
                    hotkeyRegistered = false;
                }

                // Both caches are zero only after ClearHotkey, since SetHotkeyNoRepeat always
                // includes MOD_NOREPEAT; the hotkey then stays unregistered until a new key is
                // set.
                if (modifiersCache != 0 && vcodeCache != 0)
                {
                    if (RegisterHotKey(IntPtr.Zero, HOTKEY_ID, modifiersCache, vcodeCache))
                    {
                        Debug.Log("[GlobalHotkey] The hotkey has been reassigned (no longer overriding the capture hotkey).");
                        hotkeyRegistered = true;
                    }
                    else
                    {
                        Debug.LogError("[GlobalHotkey] Hotkey does not conflict with screenshot hotkey (no longer valid).");
                    }
                }
                else
                {
                    Debug.Log("[GlobalHotkey] Hotkey cleared, nothing to register.");
                }

                hotkeyNeedsReregister = false;
            }

            // GetMessage blocks until a message arrives, and returns 0 for WM_QUIT and -1 on
            // error; both of these end the loop.
            int result = GetMessage(out msg, IntPtr.Zero, 0, 0);
            if (result <= 0 || msg.message == WM_QUIT)
                break;

            if (msg.message == WM_HOTKEY)
            {
                // For WM_HOTKEY, wParam carries the id that was given to RegisterHotKey.
                if (msg.wParam.ToInt32() == HOTKEY_ID)
                {
                    triggered = true;
                }
            }

            TranslateMessage(ref msg);
            DispatchMessage(ref msg);
        }

        // Unregisters on the same thread that registered, before the id is reset.
        if (hotkeyRegistered)
        {
            UnregisterHotKey(IntPtr.Zero, HOTKEY_ID);
            hotkeyRegistered = false;
            Debug.Log("[GlobalHotkey] UnregisterHotKey success.");
        }

        currentThreadId = 0;
    }

    /// <summary>
    /// Runs from OnDisable, OnDestroy and OnApplicationQuit, so it can be called several times;
    /// later calls find the id at 0, the thread gone and the flag cleared, and do nothing.
    /// </summary>
    private void StopHotkeyThread()
    {
        // Cleared before WM_QUIT is posted, so the loop also stops if it wakes for some other
        // message first.
        threadRunning = false;

        // 发送退出消息
        if (currentThreadId != 0)
        {
            PostThreadMessage(currentThreadId, WM_QUIT, IntPtr.Zero, IntPtr.Zero);
        }

        if (hotkeyThread != null && hotkeyThread.IsAlive)
        {
            try
            {
                // Waits at most one second for the loop to see WM_QUIT and unregister.
                hotkeyThread.Join(1000);
                if (hotkeyThread.IsAlive)
                {
                    Debug.LogWarning("[GlobalHotkey] Thread not joined in time, aborting.");
                    hotkeyThread.Abort();
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[GlobalHotkey] Abort exception: " + e.Message);
            }
        }

        if (hotkeyRegistered)
        {
            UnregisterHotKey(IntPtr.Zero, HOTKEY_ID);
            hotkeyRegistered = false;
            Debug.Log("[GlobalHotkey] UnregisterHotKey success.");
        }
    }

    /// <summary>
    ///     kCode enum值:https://docs.unity3d.com/ScriptReference/KeyCode.html
    /// </summary>
    uint GetVirtualKeyCode(KeyCode key)
    {
        // a-z
        if (key >= KeyCode.A && key <= KeyCode.Z)
            return (uint)(0x41 + (key - KeyCode.A));

        // 0-9
        if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9)
            return (uint)(0x30 + (key - KeyCode.Alpha0));

        // F1-F12
        if (key >= KeyCode.F1 && key <= KeyCode.F12)
            return (uint)(0x70 + (key - KeyCode.F1));

        // The ranges above work because KeyCode values and virtual-key codes both run in order,
        // e.g. KeyCode.C gives 0x41 + 2 = 0x43 and F3 gives 0x70 + 2 = 0x72; the remaining keys
        // are mapped one by one here.
        switch (key)
        {
            case KeyCode.Space: return 0x20; // VK_SPACE
            case KeyCode.Return: return 0x0D; // VK_RETURN
            case KeyCode.Escape: return 0x1B; // VK_ESCAPE
            case KeyCode.Tab: return 0x09; // VK_TAB
            case KeyCode.Backspace: return 0x08; // VK_BACK
            case KeyCode.Delete: return 0x2E; // VK_DELETE
            case KeyCode.Insert: return 0x2D; // VK_INSERT
            case KeyCode.Home: return 0x24; // VK_HOME
            case KeyCode.End: return 0x23; // VK_END
            case KeyCode.PageUp: return 0x21; // VK_PRIOR
            case KeyCode.PageDown: return 0x22; // VK_NEXT
            case KeyCode.UpArrow: return 0x26; // VK_UP
            case KeyCode.DownArrow: return 0x28; // VK_DOWN
            case KeyCode.LeftArrow: return 0x25; // VK_LEFT
            case KeyCode.RightArrow: return 0x27; // VK_RIGHT
            default:
                return 0x57; // 未支持时使用默认键 'W'
        }
    }

    /// <summary>
    ///     设置全局热键
    /// </summary>
    public void SetHotkeyNoRepeat(KeyCode key, bool ctrl, bool alt, bool shift)
    {
        // MOD_NOREPEAT is always included, so holding the keys sends no repeated WM_HOTKEY; e.g.
        // ctrl and shift give 0x4000 | 0x2 | 0x4 = 0x4006.
        uint mod = MOD_NOREPEAT;
        if (ctrl) mod |= MOD_CONTROL;
        if (alt) mod |= MOD_ALT;
        if (shift) mod |= MOD_SHIFT;
        uint vcode = GetVirtualKeyCode(key);

        // Asking for the combination already cached does nothing, e.g. Ctrl+W with the starting
        // caches; a key the mapping does not support also becomes W here.
        if (modifiersCache != mod || vcodeCache != vcode)
        {
            // 非线程安全，用 PostThreadMessage 通知线程
            modifiersCache = mod;
            vcodeCache = vcode;
            hotkeyNeedsReregister = true;

            // With no running worker the post is skipped, and the new caches stay in place with
            // the flag set.
            if (currentThreadId != 0)
            {
                PostThreadMessage(currentThreadId, WM_THREAD_REREGISTER, IntPtr.Zero, IntPtr.Zero);
            }

            Debug.Log($"[GlobalHotkey] Setting hotkey as {GetShortcutDescription(key, ctrl, alt, shift)}");
        }
    }

    public void ClearHotkey()
    {
        // Unlike the setter, this does not compare with the caches, so it flags and posts even
        // when the hotkey is already cleared.
        hotkeyNeedsReregister = true;
        modifiersCache = 0;
        vcodeCache = 0;

        if (currentThreadId != 0)
        {
            PostThreadMessage(currentThreadId, WM_THREAD_REREGISTER, IntPtr.Zero, IntPtr.Zero);
        }

        Debug.Log("[GlobalHotkey] Hotkey cleared.");
    }

    private void StartHotkeyThread()
    {
        // Stopping any live worker first keeps a single thread holding HOTKEY_ID; IsBackground
        // keeps the thread from holding the process open at exit.
        if (hotkeyThread != null && hotkeyThread.IsAlive)
        {
            StopHotkeyThread();
        }

        threadRunning = true;
        hotkeyThread = new Thread(HotkeyThreadProc);
        hotkeyThread.IsBackground = true;
        hotkeyThread.Start();
    }

    /// <summary>
    /// Builds a text such as "Ctrl + Shift + W" for KeyCode.W with ctrl and shift set; it is used
    /// only in the log message.
    /// </summary>
    string GetShortcutDescription(KeyCode key, bool ctrl, bool alt, bool shift)
    {
        List<string> parts = new List<string>();
        if (ctrl) parts.Add("Ctrl");
        if (alt) parts.Add("Alt");
        if (shift) parts.Add("Shift");
        parts.Add(key.ToString());

        return string.Join(" + ", parts);
    }
}
