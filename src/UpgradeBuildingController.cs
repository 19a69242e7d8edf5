/*
 * Fills and runs the dialog for upgrading one building to its next level, using the buildings and
 * warehouse cached in the shared Model. open looks up the building and the Castle Tower, whose
 * bonus shortens the shown duration, and hides the upgrade button when any cost exceeds the stock.
 * upgradeBuilding sends a PUT; on a 200 reply the returned building replaces the cached one, the
 * warehouse header reloads and the dialog closes. upgradeBuilding sends the building field that
 * open sets, so open must run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

using BestHTTP.JSON;
using LitJson;
using BestHTTP;
using System.Text;
using BestHTTP.Decompression.Zlib;
using Geotropolis;

public class UpgradeBuildingController : MonoBehaviour {

    public Text dialogTitle;
    public Text woodCost;
    public Text stoneCost;
    public Text goldCost;
    public Text duration;
    public Image buildingImage;
    public Image bonusImage;
    public Text bonusText;
    public Text levelText;
    public Text scoreText;
    public Button upgradeButton;
    private Building building;

    public void open(String buildingId) {
        upgradeButton.GetComponent<LoadingIndicator>().hide();
        upgradeButton.GetComponent<Button>().interactable = true;
        this.gameObject.SetActive(true);
        // Both lookups must succeed, because the lines below use the results without a null check.
        building = Model.getInstance().getBuildings().Find(b => b.id.Equals(buildingId));
        Building castleTower = Model.getInstance().getBuildings().Find(b => b.id.Equals("CastleTower"));

        dialogTitle.text = "Upgrade " + getTitle(building.id);
        woodCost.text = building.cost.wood + "";
        stoneCost.text = building.cost.stone + "";
        goldCost.text = building.cost.gold + "";
        duration.text = calcDuration(castleTower, building);
        buildingImage.sprite = Resources.Load<Sprite>("Images/Buildings/" + building.id.ToLower() + "_no_background");
        bonusImage.sprite = getBonusImageByBuildingId(building.id);
        // A Wall shows its bonus as an increase and other buildings as a reduction. Without a
        // bonus amount the hourly production is shown instead: production 20 gives "+20/h", and a
        // Wall bonus of 5 gives "+5%".
        String bonusPrefix = building.id.Equals("Wall") ? "+" : "-";
        bonusText.text = building.bonusAmountForNextUpgrade != null ? bonusPrefix + building.bonusAmountForNextUpgrade + "%" : "+" + building.productionAmountForNextUpgrade + "/h";
        // The dialog shows the level the building will reach.
        levelText.text = (building.level+1) + "";
        scoreText.text = "+" + building.scoringPointsForNextUpgrade;

        if (hasEnoughResources(Model.getInstance().getCastle().warehouse, building.cost)) {
            hideButton(false);
        } else {
            hideButton(true);
        }
    }

    private bool hasEnoughResources(ResourceContainer warehouse, ResourceContainer cost) {
        // Every resource must be covered; equal amounts are enough.
        return cost.wood <= warehouse.wood && cost.stone <= warehouse.stone && cost.gold <= warehouse.gold;
    }

    private void hideButton(bool hide) {
        // Unlike the details panel, only the button's own image is faded; child images stay
        // visible.
        this.upgradeButton.enabled = !hide;
        Image btnImage = upgradeButton.GetComponent<Image>();
        Color c = btnImage.color;
        c.a = hide ? 0 : 1f;
        btnImage.color = c;
    }

    public void close() {
        this.gameObject.SetActive(false);
    }

    private String getTitle(String id) {
        if (id.Equals("CastleTower")) {
            return "Castle Tower";
        } else if (id.Equals("Wall")) {
            return "Wall";
        } else if (id.Equals("Barracks")) {
            return "Barracks";
        } else if (id.Equals("LumberMill")) {
            return "Lumbermill";
        } else if (id.Equals("Quarry")) {
            return "Quarry";
        } else if (id.Equals("CoinPress")) {
            return "Coin Press";
        }
        // Unknown ids give an empty title.
        return "";
    }

    private Sprite getBonusImageByBuildingId(String buildingId) {
        if (buildingId.Equals("CastleTower")) {
            return Resources.Load<Sprite>("Images/menubar/hammer");
        } else if (buildingId.Equals("Barracks")) {
            return Resources.Load<Sprite>("Images/menubar/training");
        } else if (buildingId.Equals("Wall")) {
            return Resources.Load<Sprite>("Images/Units/defense");
        } else if (buildingId.Equals("LumberMill")) {
            return Resources.Load<Sprite>("Images/Resources/planks");
        } else if (buildingId.Equals("Quarry")) {
            return Resources.Load<Sprite>("Images/Resources/bricks");
        } else if (buildingId.Equals("CoinPress")) {
            return Resources.Load<Sprite>("Images/Resources/coins");
        }
        // Unknown ids give a null sprite.
        return null;
    }

    private String calcDuration(Building castleTower, Building building) {
        TimeSpan timespan = System.Xml.XmlConvert.ToTimeSpan(building.duration);
        double duration = timespan.TotalMilliseconds;
        // The Castle Tower bonus is a percentage cut: "PT2H" with bonus "10" is 7,200,000 ms minus
        // 720,000, shown as "1h 48m". Seconds are dropped and days fold into hours.
        double reduction = (duration / 100d) * double.Parse(castleTower.bonus);
        var calculatedTimespan = TimeSpan.FromMilliseconds(duration - reduction);
        return (int)calculatedTimespan.TotalHours + "h " + calculatedTimespan.Minutes + "m";
    }

    public void upgradeBuilding() {
        upgradeButton.GetComponent<LoadingIndicator>().show();
        upgradeButton.GetComponent<Button>().interactable = false;
        String url = ApiConnection.getInstance().getUrl() + "/buildings/" + building.id;
        // The PUT carries no body; the building id in the path selects what to upgrade.
        HTTPRequest request = new HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Put, OnUpgradeBuilding);
        request.SetHeader("Accept", "application/json; charset=UTF-8");
        request.SetHeader("X-Version", Application.version);
        request.SetHeader("X-Client-Authorization", "Basic <CLIENT_AUTHORIZATION>");
        request.SetHeader("Authorization", "Basic " + PlayerPrefs.GetString("usernameAndPassword"));
        request.Send();
    }

    private void OnUpgradeBuilding(HTTPRequest request, HTTPResponse response) {
        upgradeButton.GetComponent<LoadingIndicator>().hide();
        upgradeButton.GetComponent<Button>().interactable = true;
        if (response != null && response.StatusCode == StatusCodes.Ok) {
            Building newBuildingData = Decode(response.Data);
            // Replacing the entry rather than editing it moves the building to the end of the
            // cached list.
            Model.getInstance().getBuildings().RemoveAll(b => b.id.Equals(newBuildingData.id));
            Model.getInstance().getBuildings().Add(newBuildingData);
            // The server has spent the resources, so the warehouse header reloads its totals.
            GameObject.FindWithTag("WarehouseHeader").GetComponent<WarehouseController>().load();
            close();
        }
    }

    private Building Decode(byte[] stream) {
        string decoded = GZipStream.UncompressString(stream);
        JsonReader reader = new JsonReader(decoded);
        return JsonMapper.ToObject<Building>(reader);
    }



}
