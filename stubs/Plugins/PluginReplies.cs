// Stand-in for the native side of the vendor plugins: their answers arrive on a later frame, as the plugins'
// manager objects receive them from the device.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class PluginReplies : MonoBehaviour
{
    static PluginReplies s_instance;
    readonly List<Action> m_replies = new List<Action>();

    internal static void Post(Action reply)
    {
        if (s_instance == null)
        {
            GameObject go = new GameObject("PluginReplies");
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<PluginReplies>();
        }
        s_instance.m_replies.Add(reply);
    }

    void Update()
    {
        Action[] replies = m_replies.ToArray();
        m_replies.Clear();
        foreach (Action reply in replies)
            reply();
    }
}
