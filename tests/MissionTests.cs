/*
 * Sends trade and espionage missions from bob's castle details, checks the capacity, duration and
 * unit figures that the mission screens show, and checks what the model and the server keep
 * afterwards. The sliders are set by path, which fires their change events.
 */
using UnityEngine;
using UnityEngine.UI;
using Geotropolis;
using Xunit;

public class MissionTests : GameTest
{
    /// <summary>
    /// Reads a unit's quantity in the model's deployed list, which drops by the number sent: 5
    /// scouts less 2 gives 3.
    /// </summary>
    private static int deployed(string id)
    {
        return Model.getInstance().getUnits().deployed.Find(u => u.id == id).quantity;
    }

    /// <summary>
    /// Sets one resource, then checks the summed load and its color: red when it is over the
    /// donkeys' capacity, black otherwise.
    /// </summary>
    private static void assertSelected(string command, string capacity, Color color)
    {
        run(command);
        Assert.Equal(capacity, text("Canvas/Trade/selectedCapacityText"));
        Assert.Equal(color, find("Canvas/Trade/selectedCapacityText").GetComponent<Text>().color);
    }

    [Fact]
    public void TradeShowsCapacityAndDurationAndSendsTheResources()
    {
        login("alice", "wonderland");
        showDetailsOfPlace(5);
        run("click CastleDetails/tradeButton");
        // The trip to bob's castle shows 16m 25s, with seconds, unlike the upgrade and recruit
        // durations.
        Assert.Equal("0h 16m 25s", text("Canvas/Trade/durationText"));
        run("set Canvas/Trade/donkey 2");
        // Two donkeys carrying 100 each give a capacity of 200.
        Assert.Equal("200", text("Canvas/Trade/availableCapacityText"));
        assertSelected("set Canvas/Trade/wood 250", "250", Color.red);
        assertSelected("set Canvas/Trade/wood 150", "150", Color.black);
        // 150 wood plus 60 stone makes 210, over 200, so it is red; 40 gold brings the 150 to 190,
        // which is still within 200.
        assertSelected("set Canvas/Trade/stone 60", "210", Color.red);
        assertSelected("set Canvas/Trade/stone 0", "150", Color.black);
        assertSelected("set Canvas/Trade/gold 40", "190", Color.black);
        run("call Canvas/Trade TradeController.trade");
        Assert.True(shown("Canvas/Missions"));
        Assert.False(shown("Canvas/Trade"));
        Assert.Equal(2, deployed("Donkey"));
        // The trade spends the selected 150 wood and 40 gold, taking wood from 1500 to 1350 and
        // gold from 400 to 360.
        Assert.Equal(new[] { 1350, 360 }, new[] { aliceCastle.warehouse.wood, aliceCastle.warehouse.gold });
    }

    [Fact]
    public void EspionageShowsTheDurationAndSendsTheScouts()
    {
        login("alice", "wonderland");
        showDetailsOfPlace(5);
        run("click CastleDetails/espionageButton");
        Assert.Equal("0h 16m 25s", text("Canvas/Espionage/durationText"));
        Assert.Equal(5, find("Canvas/Espionage/scoutSlider").GetComponent<Slider>().maxValue);
        run("set Canvas/Espionage/scoutSlider 2");
        Assert.Equal("2", text("Canvas/Espionage/scoutQuantityText"));
        run("call Canvas/Espionage EspionageController.spy");
        Assert.True(shown("Canvas/Missions"));
        // Five scouts were available, so sending 2 leaves 3.
        Assert.Equal(3, deployed("Scout"));
    }

    [Fact]
    public void MissionsWithoutDonkeysOrScoutsOfferNone()
    {
        // With no donkeys or scouts, both unit sliders cap at 0, while the wood slider still goes
        // up to the 1500 in stock and the duration is still shown.
        aliceCastle.deployed.RemoveAll(u => u.id == "Donkey" || u.id == "Scout");
        login("alice", "wonderland");
        showDetailsOfPlace(5);
        run("click CastleDetails/tradeButton");
        Assert.Equal(0, find("Canvas/Trade/donkey").GetComponent<Slider>().maxValue);
        Assert.Equal(1500, find("Canvas/Trade/wood").GetComponent<Slider>().maxValue);
        run("click CastleDetails/espionageButton");
        Assert.Equal(0, find("Canvas/Espionage/scoutSlider").GetComponent<Slider>().maxValue);
        Assert.Equal("0h 16m 25s", text("Canvas/Espionage/durationText"));
    }

    [Fact]
    public void RefusedMissionGivesTheButtonBackWithoutLeaving()
    {
        login("alice", "wonderland");
        showDetailsOfPlace(5);
        // One donkey carries 100 but 150 wood is selected, so the trade goes nowhere: the screen
        // stays, the button is interactable again with its loading image hidden, and the warehouse
        // keeps 1500.
        run("click CastleDetails/tradeButton", "set Canvas/Trade/donkey 1", "set Canvas/Trade/wood 150", "call Canvas/Trade TradeController.trade");
        Assert.True(shown("Canvas/Trade"));
        Assert.True(find("Canvas/Trade/tradeButton").GetComponent<Button>().interactable);
        Assert.False(shown("Canvas/Trade/tradeButton/loadingImage"));
        Assert.Equal(1500, aliceCastle.warehouse.wood);
    }
}
