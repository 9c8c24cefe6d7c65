/*
 * Quits the application and starts the current process's executable again as a new process.
 */
using UnityEngine;
using System.Diagnostics;



public class RestartApplication : MonoBehaviour
 {
    public void Restart()
    {
        Application.Quit();
        string executablePath = Process.GetCurrentProcess().MainModule.FileName;
        Process.Start(executablePath);
    }
}
