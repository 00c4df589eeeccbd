/*
 * Survives scene loads and passes each log message it receives, with the stack trace appended
 * after " :: ", to the on-screen console and to the file logger, whenever those singletons exist.
 * The callback is registered on enable and cleared on disable.
 */
using UnityEngine;

public class CrashLogger: MonoBehaviour
{    
    void OnEnable() 
    {
        DontDestroyOnLoad(this);
        Application.RegisterLogCallback(HandleLog);
    }

    void OnDisable() 
    {
        Application.RegisterLogCallback(null);
    }

    void HandleLog(string logString, string stackTrace, LogType logtype) 
    {
        string fullLog = logString + " :: " + stackTrace;
        if(ConsoleManager.Instance != null)
        {
             ConsoleManager.Instance.Print(fullLog, 
                logtype == LogType.Error 
                    ? Color.red 
                    : logtype == LogType.Warning 
                        ? Color.yellow 
                        : Color.green
            );
        }
        if(FileLogger.Instance != null)
        {
            if(logtype == LogType.Error)
            {
                FileLogger.Instance.Log(fullLog, FileLogger.LogLevel.Error);
            }
            else if(logtype == LogType.Warning)
            {
                FileLogger.Instance.Log(fullLog, FileLogger.LogLevel.Warning);
            }
            else
            {
                FileLogger.Instance.Log(fullLog, FileLogger.LogLevel.Info);
            }
        }
    }
}
