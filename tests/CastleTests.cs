/*
 * Drives the castle overview through text commands after logging in as alice, and checks what its
 * warehouse header, unit stats, upgrade and recruit dialogs and training boxes show against the
 * data the game server holds. Several tests change the server's or the model's data partway
 * through and then rerun a controller method, to show that the screen reads the new figures.
 * Dialogs are opened by calling a controller's open method with a building or unit id. Later calls
 * such as upgradeBuilding or train act on whatever was opened last.
 */
using System;
using System.Linq;
using Geotropolis;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CastleTests : GameTest
{
    private const string upgrade = "Canvas/CastleOverview/UpgradeBuilding/";
    private const string recruit = "Canvas/CastleOverview/RecruitUnit/";

    [Fact]
    public void WarehouseShowsTheCastlesResources()
    {
        login("alice", "wonderland");
        // alice's castle starts with 1500 wood, 900 stone and 400 gold, and the expected totals in
        // the later tests are worked out from these.
        Assert.Equal(new[] { "1500", "900", "400" }, new[] { "wood", "stone", "gold" }.Select(r => text("WarehouseHeader/" + r + "Text")));
        // Changing only the server's data leaves the header at 400 until WarehouseController.load
        // fetches again, and the last assert shows that the model takes the new figure too.
        aliceCastle.warehouse.gold = 7;
        run("call WarehouseHeader WarehouseController.load");
        Assert.Equal("7", text("WarehouseHeader/goldText"));
        Assert.Equal(7, Model.getInstance().getCastle().warehouse.gold);
    }

    [Fact]
    public void UnitStatsShowTheConfigOfEachUnit()
    {
        login("alice", "wonderland");
        // Each unit's stats come from its config, and the donkey's carry capacity of 100 is what
        // the trade capacity in MissionTests builds on.
        Assert.Equal(new[] { "10", "15", "20" }, new[] { "atk", "def", "carryCapacity" }.Select(s => text("Canvas/CastleOverview/Swordsman/" + s + "Text")));
        Assert.Equal(new[] { "0", "2", "100" }, new[] { "atk", "def", "carryCapacity" }.Select(s => text("Canvas/CastleOverview/Donkey/" + s + "Text")));
    }

    [Fact]
    public void UpgradeDialogShowsTheFiguresAndUpgrades()
    {
        login("alice", "wonderland");
        // open takes the building id as its argument, and the figures below are the Wall's.
        run("call Canvas/CastleOverview/UpgradeBuilding UpgradeBuildingController.open Wall");
        Assert.Equal("Upgrade Wall", text(upgrade + "dialogTitle"));
        Assert.Equal(new[] { "200", "300", "50" }, new[] { "wood", "stone", "gold" }.Select(r => text(upgrade + r + "Cost")));
        Assert.Equal("1h 21m", text(upgrade + "duration"));
        Assert.Equal("+5%", text(upgrade + "bonusText"));
        Assert.Equal("3", text(upgrade + "levelText"));
        Assert.Equal("+30", text(upgrade + "scoreText"));
        // Upgrading closes the dialog and pays from the warehouse: 1500 wood less the 200 cost
        // leaves 1300.
        run("call Canvas/CastleOverview/UpgradeBuilding UpgradeBuildingController.upgradeBuilding");
        Assert.False(shown("Canvas/CastleOverview/UpgradeBuilding"));
        Assert.Equal(3, Model.getInstance().getBuildings().Find(b => b.id == "Wall").level);
        Assert.Equal("1300", text("WarehouseHeader/woodText"));
        // The Quarry's duration is set to P2D, which is 48 hours, and the dialog then shows 43h
        // 12m, so each open reads the duration from the model again rather than showing the raw
        // figure.
        Model.getInstance().getBuildings().Find(b => b.id == "Quarry").duration = "P2D";
        run("call Canvas/CastleOverview/UpgradeBuilding UpgradeBuildingController.open Quarry");
        Assert.Equal("43h 12m", text(upgrade + "duration"));
    }

    [Fact]
    public void UpgradeDialogBonusTextAndButtonFollowTheBuildingAndTheWarehouse()
    {
        login("alice", "wonderland");
        // CastleTower's negative bonus comes with a disabled, fully transparent button, and
        // opening LumberMill afterwards gives the button back, so both follow the building opened
        // last.
        run("call Canvas/CastleOverview/UpgradeBuilding UpgradeBuildingController.open CastleTower");
        Button button = find(upgrade + "upgradeButton").GetComponent<Button>();
        Assert.Equal("-2%", text(upgrade + "bonusText"));
        Assert.False(button.enabled);
        Assert.Equal(0, button.GetComponent<Image>().color.a);
        run("call Canvas/CastleOverview/UpgradeBuilding UpgradeBuildingController.open LumberMill");
        Assert.Equal("+60/h", text(upgrade + "bonusText"));
        Assert.True(button.enabled);
        Assert.Equal(1, button.GetComponent<Image>().color.a);
    }

    [Fact]
    public void RecruitDialogScalesWithTheQuantityAndTrains()
    {
        login("alice", "wonderland");
        run("call Canvas/CastleOverview/RecruitUnit RecruitUnitController.open Swordsman");
        // The slider is capped at 10 swordsmen; setting it to 3 triples one unit's cost of 100
        // wood, 50 stone and 40 gold, and triples its 8 minutes.
        Assert.Equal(10, find(recruit + "quantitySlider").GetComponent<Slider>().maxValue);
        Assert.Equal("0h 8m", text(recruit + "duration"));
        run("set " + recruit + "quantitySlider 3");
        Assert.Equal(new[] { "300", "150", "120" }, new[] { "wood", "stone", "gold" }.Select(r => text(recruit + r + "Cost")));
        Assert.Equal("0h 24m", text(recruit + "duration"));
        Assert.Equal("3", text(recruit + "quantityText"));
        // Training closes the dialog, lists the order as the first training box and takes 300 wood
        // from the 1500, leaving 1200.
        run("call Canvas/CastleOverview/RecruitUnit RecruitUnitController.train");
        Assert.False(shown("Canvas/CastleOverview/RecruitUnit"));
        Assert.Equal(3, Model.getInstance().getUnits().trainings.Single().unit.quantity);
        Assert.Equal("3", text("Canvas/CastleOverview/Trainings/content/0/quantityText"));
        Assert.Equal("1200", text("WarehouseHeader/woodText"));
        // With PT40H set, one swordsman shows 32h and three show 96h, so each open rebuilds the
        // duration from the config and the slider scales it.
        Model.getInstance().getUnits().configs.Find(c => c.id == "Swordsman").trainingDuration = "PT40H";
        run("call Canvas/CastleOverview/RecruitUnit RecruitUnitController.open Swordsman");
        Assert.Equal("32h 0m", text(recruit + "duration"));
        run("set " + recruit + "quantitySlider 3");
        Assert.Equal("96h 0m", text(recruit + "duration"));
    }

    [Fact]
    public void FailedTrainingShowsWhyAndKeepsTheDialog()
    {
        login("alice", "wonderland");
        run("call Canvas/CastleOverview/RecruitUnit RecruitUnitController.open Archer");
        // Gold is drained on the server only after the dialog opened, so the refusal happens at
        // train time; the dialog stays open for another try and no training is stored.
        aliceCastle.warehouse.gold = 0;
        run("call Canvas/CastleOverview/RecruitUnit RecruitUnitController.train");
        assertDialog("Not enough resources", "The warehouse can't pay for 1 Archer.");
        Assert.True(shown("Canvas/CastleOverview/RecruitUnit"));
        Assert.Empty(Model.getInstance().getUnits().trainings);
        // With the server stopped, the second attempt fails on the connection and shows a
        // different message, again keeping the dialog open.
        server.stop();
        run("call Canvas/CastleOverview/RecruitUnit RecruitUnitController.train");
        assertDialog("Training failed", "No connection to the server. Please try again later.");
        Assert.True(shown("Canvas/CastleOverview/RecruitUnit"));
    }

    [Fact]
    public void CurrentTrainingsShowABoxEachWithItsCountdown()
    {
        // The trainings are added on the server before login so that they arrive with the castle,
        // and finishedAt is written in the sortable "s" date format.
        aliceCastle.trainings.Add(new Training { unit = new Unit { id = "Archer", quantity = 4 }, finishedAt = DateTime.UtcNow.AddHours(26).AddMinutes(5).ToString("s") });
        aliceCastle.trainings.Add(new Training { unit = new Unit { id = "Scout", quantity = 1 }, finishedAt = DateTime.UtcNow.AddMinutes(30).ToString("s") });
        login("alice", "wonderland");
        GameObject[] boxes = find("Canvas/CastleOverview/Trainings/content").transform.Cast<Transform>().Select(t => t.gameObject).ToArray();
        // The boxes are laid out 130 apart along x, starting at 65.
        Assert.Equal(new float[] { 65, 195 }, boxes.Select(b => b.transform.position.x));
        Assert.Equal("4", text("Canvas/CastleOverview/Trainings/content/0/quantityText"));
        Assert.Equal("Images/Units/archer", find("Canvas/CastleOverview/Trainings/content/0/unitImage").GetComponent<Image>().sprite.name);
        // A training finishing 26h 5m ahead reads 1d 2h 4m, because a few seconds pass before the
        // timer is read and the minutes round down.
        Assert.Equal("1d 2h 4m", text("Canvas/CastleOverview/Trainings/content/0/timerText"));
        // finishedAt is set on the box itself, and after a short wait the box reads the new value,
        // so the countdown is recomputed from that field; the extra half minute keeps the reading
        // at 30m while the wait runs.
        boxes[1].GetComponent<TrainingBoxController>().finishedAt = DateTime.UtcNow.AddMinutes(90.5);
        run("wait 0.05");
        Assert.Equal("0d 1h 30m", text("Canvas/CastleOverview/Trainings/content/1/timerText"));
    }
}
