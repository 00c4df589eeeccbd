using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Appends the game's log lines, stamped with time and level, to log.txt in the persistent data
/// folder; the file starts afresh each run.
/// </summary>
public class FileLogger
{
    public enum LogLevel
    {
        Error,
        Warning,
        Info,
        STARTUP
    }

    private static FileLogger ms_instance;

    private readonly string m_path;
    private readonly object m_lock = new object();

    public static FileLogger Instance
    {
        get
        {
            if (ms_instance == null)
            {
                ms_instance = new FileLogger(Path.Combine(Application.persistentDataPath, "log.txt"));
            }
            return ms_instance;
        }
    }

    private FileLogger(string path)
    {
        m_path = path;
        Directory.CreateDirectory(Path.GetDirectoryName(m_path));
        File.WriteAllText(m_path, string.Empty);
    }

    public void Log(string message, LogLevel level)
    {
        string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}{3}", DateTime.Now, level, message, Environment.NewLine);
        lock (m_lock)
        {
            File.AppendAllText(m_path, line);
        }
    }
}
