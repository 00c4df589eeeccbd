using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Elvevik.MGS.MGSClient;
using MobileGameServices.DtoModels;
using MobileGameServices.Server;
using UnityEngine;
using Xunit;

[CollectionDefinition("MGS", DisableParallelization = true)]
public class MGSCollection : ICollectionFixture<MGSWorld> { }

/// <summary>
/// The MGS server stand-in on a free port of 127.0.0.1, named to the client by MGS_BASE_URL as a
/// player would set it; answers reach the game through the player loop's frames.
/// </summary>
public sealed class MGSWorld : IDisposable
{
    public const string Revision = "r42";
    public const string RankedBoard = "Ranked";

    private readonly MGSServer m_server;

    public MGSWorld()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        m_server = new MGSServer(port, Revision, new[] { RankedBoard, "Weekly" });
        m_server.Start();
        Environment.SetEnvironmentVariable("MGS_BASE_URL", m_server.BaseUrl);
    }

    public void Dispose()
    {
        m_server.Dispose();
        Environment.SetEnvironmentVariable("MGS_BASE_URL", null);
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
    /// Logs in as the device with the given id (the anonymous log-in LoginToMGS makes).
    /// </summary>
    public static UserDTO LogIn(string device, string name)
    {
        MGS.Instance.Logout();
        MGS.Instance.ClientVersion = Revision;
        bool? success = null;
        MGS.Instance.Login(new LimitedUserDTO { PlatformType = UserType.Anonymous, GCID = device, DisplayName = name }, null, (ok, code) => success = ok);
        RunUntil(() => success.HasValue);
        Assert.True(success.Value);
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
