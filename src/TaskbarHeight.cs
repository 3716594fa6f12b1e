/*
 * Finds a top-level window by class name through user32 and measures it against the monitor
 * resolution, returning its thickness in pixels or 0. Three public methods share one body and
 * differ only in the class-name string and warning text they use. Start runs one of them once and
 * logs the size and its share of the screen height. The P/Invoke calls need user32.dll, so they
 * resolve only on Windows.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;
using Strings;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class TaskbarHeight : MonoBehaviour
{
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void Start()
    {
        // Whether the bar lies horizontally or vertically, the value is its thickness, and 0 means
        // not found or not measurable.
        int taskbarHeight = GetTaskbarHeight();
        Debug.Log(string.Format(StringTable.spe(), taskbarHeight));

        if (taskbarHeight > 0)
        {
            float screenHeight = (float)Screen.currentResolution.height;
            // Gives a percentage, not pixels. A 40 px bar on a 1080 px screen gives 40 / 1080 *
            // 100 ≈ 3.70. The value is only logged.
            float uiOffsetY = ((float)taskbarHeight / screenHeight) * 100;
            Debug.Log(string.Format(StringTable.spf(), uiOffsetY));
        }
    }

    /// <summary>
    /// Sequential layout with four ints in this order matches the Win32 RECT that GetWindowRect
    /// fills. Reordering the fields would swap the coordinates.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Is a nested class and has no namespace.")]
    private struct RECT
    {
        [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
        public int left;

        [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
        public int top;

        [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
        public int right;

        [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
        public int bottom;
    }

    /// <summary>
    /// Returns false on failure, and the callers then fall through to return 0.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: .Net Framework - Compatibility : Is Special.")]
    private static extern bool GetWindowRect(
        IntPtr hWnd,
        out RECT lpRect
    );

    /// <summary>
    /// Strings are marshalled as ANSI. Passing null for the window name lets any title match, so
    /// only the class name selects the window.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: .Net Framework - Compatibility : Is Special.")]
    [DllImport("user32.dll", EntryPoint = "FindWindow")]
    private static extern IntPtr FindWindow(
        [MarshalAs(UnmanagedType.LPStr)] string lpClassName,
        [MarshalAs(UnmanagedType.LPStr)] string lpWindowName
    );

    /// <summary>
    /// Treats a rect at least as wide as the screen as a horizontal bar and returns its height. For
    /// example, (0,1040,1920,1080) on 1920x1080 gives 40. A rect at least as tall as the screen is
    /// treated as vertical and returns its width. For example, (0,0,60,1080) gives 60. Any smaller
    /// rect returns 0.
    /// </summary>
    public int GetTaskbarSize()
    {
        IntPtr taskbarHandle = FindWindow(StringTable.sos(), null);
        if (taskbarHandle == IntPtr.Zero)
        {
            Debug.LogWarning(StringTable.sot());
            return 0;
        }

        if (GetWindowRect(taskbarHandle, out RECT rect))
        {
            // Uses the monitor resolution rather than the game window size, so a bar spanning a
            // different monitor may match neither test.
            int screenHeight = Screen.currentResolution.height;
            int screenWidth = Screen.currentResolution.width;
            int taskbarHeight = rect.bottom - rect.top;
            int taskbarWidth = rect.right - rect.left;

            if (taskbarWidth >= screenWidth)
            {
                // 如果任务栏的宽度大于或等于屏幕宽度，它可能位于顶部或底部
                return taskbarHeight;
            }
            else if (taskbarHeight >= screenHeight)
            {
                // 如果任务栏的高度大于或等于屏幕高度，它可能位于左侧或右侧
                return taskbarWidth;
            }
        }

        return 0;
    }

    /// <summary>
    /// Same measurement as GetTaskbarSize against a different window class.
    /// </summary>
    public int GetSecondaryTaskbarSize()
    {
        IntPtr taskbarHandle = FindWindow(StringTable.spa(), null);
        if (taskbarHandle == IntPtr.Zero)
        {
            Debug.LogWarning(StringTable.spb());
            return 0;
        }

        if (GetWindowRect(taskbarHandle, out RECT rect))
        {
            int screenHeight = Screen.currentResolution.height;
            int screenWidth = Screen.currentResolution.width;
            int taskbarHeight = rect.bottom - rect.top;
            int taskbarWidth = rect.right - rect.left;

            if (taskbarWidth >= screenWidth)
            {
                // 如果任务栏的宽度大于或等于屏幕宽度，它可能位于顶部或底部
                return taskbarHeight;
            }
            else if (taskbarHeight >= screenHeight)
            {
                // 如果任务栏的高度大于或等于屏幕高度，它可能位于左侧或右侧
                return taskbarWidth;
            }
        }

        return 0;
    }

    /// <summary>
    /// Same logic as GetTaskbarSize with its own class name. Despite the name, it returns the width
    /// when the bar is vertical.
    /// </summary>
    public int GetTaskbarHeight()
    {
        IntPtr taskbarHandle = FindWindow(StringTable.spc(), null);
        if (taskbarHandle == IntPtr.Zero)
        {
            Debug.LogWarning(StringTable.spd());
            return 0;
        }

        if (GetWindowRect(taskbarHandle, out RECT rect))
        {
            int screenHeight = Screen.currentResolution.height;
            int screenWidth = Screen.currentResolution.width;
            int taskbarHeight = rect.bottom - rect.top;
            int taskbarWidth = rect.right - rect.left;

            if (taskbarWidth >= screenWidth)
            {
                // 如果任务栏的宽度大于或等于屏幕宽度，它可能位于顶部或底部
                return taskbarHeight;
            }
            else if (taskbarHeight >= screenHeight)
            {
                // 如果任务栏的高度大于或等于屏幕高度，它可能位于左侧或右侧
                return taskbarWidth;
            }
        }

        return 0;
    }
}
