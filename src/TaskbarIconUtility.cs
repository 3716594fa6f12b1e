/*
 * Shows or hides the game window's taskbar button on Windows through user32 calls. Both methods
 * find the window whose title equals Application.productName, read its extended style, and swap
 * two flags: ShowIcon clears the tool-window bit and sets the app-window bit, HideIcon does the
 * reverse. When no window has that title, FindWindow returns zero and nothing is changed.
 */
using JetBrains.Annotations;
using System.Runtime.InteropServices;
using UnityEngine;

public static class TaskbarIconUtility
{
    private const int GWL_EXSTYLE = -20; // 扩展窗口样式的常量值

    private const uint WS_EX_TOOLWINDOW = 0x00000080; // 工具窗口样式
    private const uint WS_EX_APPWINDOW = 0x00040000; // 应用窗口样式

    // 导入Windows API函数
    [DllImport("user32.dll")]
    private static extern System.IntPtr FindWindow(string lpClassName, string lpWindowName);

    [DllImport("user32.dll")]
    private static extern int SetWindowLong(System.IntPtr hWnd, int nIndex, uint dwNewLong);

    [DllImport("user32.dll")]
    private static extern uint GetWindowLong(System.IntPtr hWnd, int nIndex); // 声明GetWindowLong函数

    public static void ShowIcon()
    {
        Debug.Log(Strings.StringTable.upq());
        // 获取窗口句柄
        string windowTitle = Application.productName;
        // A null class name lets any window class match; only the title is compared.
        var windowHandle = FindWindow(null, windowTitle);

        // 获取窗口的扩展样式
        if (windowHandle != System.IntPtr.Zero)
        {
            // 通过位操作来添加新值到GWL_EXSTYLE扩展窗口样式
            uint newExStyle = GetWindowLong(windowHandle, GWL_EXSTYLE);
            newExStyle = newExStyle & ~WS_EX_TOOLWINDOW;
            newExStyle |= WS_EX_APPWINDOW;

            // 使用SetWindowLong函数设置窗口样式为新值
            SetWindowLong(windowHandle, GWL_EXSTYLE, newExStyle);
        }
    }

    public static void HideIcon()
    {
        Debug.Log(Strings.StringTable.upr());
        // 获取窗口句柄
        string windowTitle = Application.productName;
        var windowHandle = FindWindow(null, windowTitle);

        // 获取窗口的扩展样式
        if (windowHandle != System.IntPtr.Zero)
        {
            // 通过位操作来添加新值到GWL_EXSTYLE扩展窗口样式
            uint newExStyle = GetWindowLong(windowHandle, GWL_EXSTYLE);
            // Example: a style of 0x00040100 becomes 0x00000100 after clearing the app bit, then
            // 0x00000180 with the tool bit set.
            newExStyle = newExStyle & ~WS_EX_APPWINDOW;
            newExStyle |= WS_EX_TOOLWINDOW;

            // 使用SetWindowLong函数设置窗口样式为新值
            SetWindowLong(windowHandle, GWL_EXSTYLE, newExStyle);
        }
    }
}
