using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Elvevik.MGS.MGSClient;
using MobileGameServices.DtoModels;
using MobileGameServices.Server;
using UnityEngine;
using Xunit;

/// <summary>
/// The MGS server stand-in on a free port of 127.0.0.1, named to the client by MGS_BASE_URL as a
/// player would set it; answers reach the game through the player loop's frames.
/// </summary>
public static class MGSWorld
{
    public const string Revision = "r42";
    public const string RankedBoard = "Ranked";

    private static readonly MGSServer ms_server = Start();

    private static MGSServer Start()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        MGSServer server = new MGSServer(port, Revision, new[] { RankedBoard, "Weekly" });
        server.Start();
        return server;
    }

    /// <summary>
    /// Runs frames until the condition holds (or fails after ten seconds).
    /// </summary>
    public static void RunUntil(Func<bool> done)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(10);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < end, "no answer from the MGS server");
            PlayerLoop.Frame();
            Thread.Sleep(1);
        }
    }

    /// <summary>
    /// Logs in as Garage does, through LoginToMGS: silently, as the device with the given id.
    /// </summary>
    public static UserDTO LogIn(string device)
    {
        Environment.SetEnvironmentVariable("MGS_BASE_URL", ms_server.BaseUrl);
        MGS.Instance.Logout();
        MGS.Instance.ClientVersion = Revision;
        SystemInfo.deviceUniqueIdentifier = device;
        MGSStatusCode? answer = null;
        Action<bool, MGSStatusCode> loggedIn = (ok, code) => answer = code;
        LoginToMGS.Instance.OnMGSLoggedIn += loggedIn;
        LoginToMGS.Instance.ShouldPrompt = false;
        LoginToMGS.Instance.RequestLogin();
        RunUntil(() => answer.HasValue);
        LoginToMGS.Instance.OnMGSLoggedIn -= loggedIn;
        Assert.Equal(MGSStatusCode.ok, answer.Value);
        return MGS.Instance.User;
    }

    public static T Await<T>(Action<Action<T>> request) where T : class
    {
        T answer = null;
        request(a => answer = a);
        RunUntil(() => answer != null);
        return answer;
    }
}
