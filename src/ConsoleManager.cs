/*
 * Keeps one instance that lasts across scene loads and writes every Unity log message, with time,
 * type and stack trace, into log.txt under Application.dataPath. The file is deleted and started
 * fresh at Start.
 */
using UnityEngine;
using System.IO;
using System;

public class ConsoleManager : MonoBehaviour
{
    private StreamWriter logStreamWriter;
    private static ConsoleManager instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {   
        string logFilePath = Application.dataPath + "/log.txt";

        if (File.Exists(logFilePath))
        {
            File.Delete(logFilePath);
        }

        logStreamWriter = File.AppendText(logFilePath);
        Application.logMessageReceived += HandleLog;
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        string logEntry = $"{DateTime.Now} [{type}] {logString}\n{stackTrace}";
        logStreamWriter.WriteLine(logEntry);
        // Flushing each entry puts it on disk right away instead of leaving it buffered.
        logStreamWriter.Flush();
    }

    void OnDestroy()
    {
        // Unsubscribing before Close keeps later log messages from reaching a closed writer.
        Application.logMessageReceived -= HandleLog;
        if (logStreamWriter != null)
        {
            logStreamWriter.Close();
        }
    }
}
