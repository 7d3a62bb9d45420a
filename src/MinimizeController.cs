/*
 * Minimizes the window through the Windows user32 API by getting the calling thread's active
 * window handle and passing it SW_MINIMIZE. Awake forces fullscreen on start. The native calls
 * resolve only on Windows.
 */
using System.Runtime.InteropServices;

using UnityEngine;

public class MinimizeController : MonoBehaviour
{
    [DllImport("user32.dll", EntryPoint = "ShowWindowAsync")]
    static extern bool ShowWindowAsync(System.IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll")]
    private static extern System.IntPtr GetActiveWindow();

    const int SW_MINIMIZE = 6;

    private void Awake()
    {

        Screen.fullScreen = true;
    }

    // Call this method when the "Minimize" button is clicked
    public void OnMinimizeButtonClick()
    {
        MinimizeWindow();
    }

    private void MinimizeWindow()
    {
        System.IntPtr windowHandle = GetActiveWindow();
        ShowWindowAsync(windowHandle, SW_MINIMIZE);
    }
}
