/*
 * Base class of every test class: its constructor starts a game server of the test's own on a free
 * loopback port, points API_URL at it, deletes the saved login and pending order keys, clears the
 * model's castle and units and builds the scene. Dispose stops the server. The static helpers send
 * text commands through CommandHost and read objects back by their scene path.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Geotropolis;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets the start's scene and a game server stand-in of its own on a free port, with API_URL
/// pointing at it, an empty model and no saved credentials or pending order.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly GameServer server;
    protected readonly GameServer.CastleData aliceCastle;

    protected GameTest()
    {
        // Binding to port 0 lets the system pick a free port, and the listener is stopped right
        // away so the game server can bind that same port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new GameServer(port);
        server.start();
        aliceCastle = server.data.castles[0];
        // API_URL, PlayerPrefs and the model singleton are shared by the whole process, which is
        // why the assembly attribute runs tests one at a time.
        Environment.SetEnvironmentVariable("API_URL", "http://localhost:" + port);
        foreach (string key in new[] { "usernameAndPassword", "PENDING_ORDER_TRANSACTION_ID", "PENDING_ORDER_CURRENCY", "PENDING_ORDER_PRICE", "PENDING_ORDER_SKU", "PENDING_ORDER_TOKEN" })
        {
            PlayerPrefs.DeleteKey(key);
        }
        // Clearing the model before the scene is built keeps the previous test's castle and units
        // from carrying over.
        Model.getInstance().setCastle(null);
        Model.getInstance().setUnits(null);
        SceneBuilder.build();
    }

    public void Dispose()
    {
        server.stop();
    }

    protected static void run(params string[] commands)
    {
        foreach (string command in commands)
        {
            CommandHost.run(command);
        }
    }

    protected static void login(string name, string password)
    {
        // Fills both input fields and then calls Login.login; a test that wants a field left empty
        // sends these commands itself.
        run("set Canvas/Login/usernameInputField " + name, "set Canvas/Login/passwordInputField " + password, "call Canvas/Login Login.login");
    }

    protected static void showDetailsOfPlace(int place)
    {
        // Places count from 1 but the content children are named from 0, so place 5 is child 4;
        // the highscore is activated first.
        run("call Canvas/Highscore GameObject.SetActive True", "call Canvas/Highscore/content/" + (place - 1) + " ScoreBoxController.showCastleDetails");
    }

    protected static GameObject find(string path)
    {
        return CommandHost.find(path);
    }

    protected static bool shown(string path)
    {
        // activeInHierarchy is false when any parent is inactive, unlike activeSelf.
        return find(path).activeInHierarchy;
    }

    protected static string text(string path)
    {
        return find(path).GetComponent<Text>().text;
    }

    protected static void assertDialog(string title, string message)
    {
        Assert.True(shown("ScriptHolder/ErrorDialog"));
        Assert.Equal(title, text("ScriptHolder/ErrorDialog/title"));
        Assert.Equal(message, text("ScriptHolder/ErrorDialog/message"));
    }
}
