/*
 * Covers login and the screens reached from it: what a login saves and shows, how refused logins
 * are reported, the map's castle markers, the castle details panel with its action buttons, and
 * switching between canvas screens. Each test drives the scene with set, click and call commands,
 * most of them after the login helper.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginAndMapTests : GameTest
{
    [Fact]
    public void LoginSavesTheCredentialsAndOpensTheCastleOverview()
    {
        login("alice", "wonderland");
        // The credentials are saved as Base64 of "name:password" in UTF-8, the same form HTTP
        // Basic authentication uses.
        Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes("alice:wonderland")), PlayerPrefs.GetString("usernameAndPassword"));
        Assert.False(shown("Canvas/Login"));
        Assert.True(shown("Canvas/CastleOverview"));
        // alice is not offered the survey, so the castle overview opens directly.
        Assert.False(shown("Canvas/Survey"));
    }

    [Fact]
    public void LoginWithAnEmptyFieldSendsNothing()
    {
        // Only the username is set, so the password stays empty: no error dialog opens, nothing is
        // saved and the login screen stays.
        run("set Canvas/Login/usernameInputField alice", "call Canvas/Login Login.login");
        Assert.True(shown("Canvas/Login"));
        Assert.False(shown("ScriptHolder/ErrorDialog"));
        Assert.Equal("", PlayerPrefs.GetString("usernameAndPassword"));
    }

    [Fact]
    public void RefusedLoginShowsWhyAndStaysOnTheLogin()
    {
        login("alice", "wrong");
        assertDialog("Login failed", "Username or password incorrect.");
        // Raising the server's version makes even the right password fail with an update message,
        // and neither failure saves credentials.
        server.data.version = "2.0";
        login("alice", "wonderland");
        assertDialog("Update required", "Please update the game to version 2.0.");
        Assert.True(shown("Canvas/Login"));
        Assert.Equal("", PlayerPrefs.GetString("usernameAndPassword"));
    }

    [Fact]
    public void MapShowsTheCastlesAsMarkersWithTheOwnCastleMarked()
    {
        login("alice", "wonderland");
        // The markers load when the map is clicked after being activated; 12 come back, and only
        // alice's shows its ownership object.
        run("call Canvas/Map GameObject.SetActive True", "click Canvas/Map");
        CastleController[] markers = find("Canvas/Map").transform.GetComponentsInChildren<CastleController>();
        Assert.Equal(12, markers.Length);
        Assert.Equal("Images/Castles/fortress", markers[1].GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(new[] { "alice" }, markers.Where(m => m.ownerShip.activeSelf).Select(m => m.castle.ownerName));
        Assert.False(shown("Canvas/Map/warning"));
        Assert.False(shown("Canvas/Map/loadingIndicator/loadingImage"));
        // After the server stops, a later click tries again and shows the warning when the request
        // fails.
        server.stop();
        run("click Canvas/Map");
        Assert.True(shown("Canvas/Map/warning"));
    }

    [Fact]
    public void MarkerClickShowsTheDetailsOverTheHiddenMapUntilHidden()
    {
        login("alice", "wonderland");
        // Map child 3 is bob's marker; clicking it moves the details panel to x 0 and hides the
        // map.
        run("call Canvas/Map GameObject.SetActive True", "click Canvas/Map", "click Canvas/Map/3");
        Assert.Equal("bob", text("CastleDetails/playerNameText"));
        Assert.Equal(0, find("CastleDetails").transform.position.x);
        Assert.False(shown("Canvas/Map"));
        run("call CastleDetails CastleDetailsController.hide");
        // Hiding moves the panel back off screen to x = Screen.width and gives the map its user
        // control again.
        Assert.Equal(Screen.width, find("CastleDetails").transform.position.x);
        Assert.True(shown("Canvas/Map"));
        Assert.True(find("Canvas/Map").GetComponent<OnlineMapsTileSetControl>().allowUserControl);
    }

    [Fact]
    public void CastleDetailsShowTheCastleAndOpenItsActions()
    {
        login("alice", "wonderland");
        // Place 5 is bob's castle, with 3500 points.
        showDetailsOfPlace(5);
        Assert.Equal("bob", text("CastleDetails/playerNameText"));
        Assert.Equal("3500 Points", text("CastleDetails/scorePointsText"));
        Assert.Equal("5th Place", text("CastleDetails/scorePlaceText"));
        Assert.Equal("Images/Castles/fortress", find("CastleDetails/castleImage").GetComponent<Image>().sprite.name);
        run("click CastleDetails/conversationButton");
        Assert.True(shown("Conversation/conversationDialog"));
        // The conversation is set to bob's player id p2, and raid and reinforcement each replace
        // the screen shown before them.
        Assert.Equal("p2", find("Conversation").GetComponent<ConversationController>().playerId);
        run("click CastleDetails/raidButton");
        Assert.True(shown("Canvas/Raid"));
        Assert.False(shown("Canvas/Highscore"));
        run("click CastleDetails/reinforcementButton");
        Assert.True(shown("Canvas/Reinforcement"));
        Assert.False(shown("Canvas/Raid"));
    }

    [Fact]
    public void OwnCastleDetailsHideTheActionButtons()
    {
        login("alice", "wonderland");
        // Place 2 is alice's own castle: the trade button is disabled with every image in it
        // transparent and a click opens nothing, while bob's castle enables it again.
        showDetailsOfPlace(2);
        Button trade = find("CastleDetails/tradeButton").GetComponent<Button>();
        Assert.False(trade.enabled);
        Assert.All(trade.GetComponentsInChildren<Image>(), image => Assert.Equal(0, image.color.a));
        run("click CastleDetails/tradeButton");
        Assert.False(shown("Canvas/Trade"));
        showDetailsOfPlace(5);
        Assert.True(trade.enabled);
        Assert.All(trade.GetComponentsInChildren<Image>(), image => Assert.Equal(1, image.color.a));
    }

    [Fact]
    public void NavigationShowsOneScreenAndLoadsTheOverviewBeforeShowingIt()
    {
        login("alice", "wonderland");
        run("call ScriptHolder NavigationController.openMissions");
        // After openMissions, Missions is the only active child of Canvas.
        Assert.Equal(new[] { "Missions" }, find("Canvas").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.gameObject.name));
        // Server data changed while another screen is shown appears once the overview opens, so
        // the overview loads before it is shown.
        server.data.configs[0].atk = 42;
        aliceCastle.warehouse.wood = 7;
        run("call ScriptHolder NavigationController.openCastleOverview");
        Assert.Equal(new[] { "CastleOverview" }, find("Canvas").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.gameObject.name));
        Assert.Equal("42", text("Canvas/CastleOverview/Swordsman/atkText"));
        Assert.Equal("7", text("WarehouseHeader/woodText"));
    }
}
