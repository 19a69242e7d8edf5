/*
 * Shows one screen and hides its siblings under the same parent. Before the castle overview opens,
 * WarehouseController.load is started and the units are fetched from the game server into the
 * shared Model. The overview is opened only from the units callback. The trade and espionage
 * screens are opened first, then their controller gets the target castle id, init and a duration
 * load.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using BestHTTP;
using LitJson;
using BestHTTP.Decompression.Zlib;
using Geotropolis;

/// <summary>
/// Opens the screens. Each screen is shown and its sibling screens are hidden.
/// </summary>
public class NavigationController : MonoBehaviour {

    public GameObject map;
    public GameObject castleOverview;
    public GameObject trade;
    public GameObject espionage;
    public GameObject raid;
    public GameObject reinforcement;
    public GameObject missions;
    public GameObject survey;

    /// <summary>
    /// Fetches the castle and the units first, so the overview's views find them in the model when they
    /// are enabled.
    /// </summary>
    public void openCastleOverview() {
        GameObject.FindWithTag("WarehouseHeader").GetComponent<WarehouseController>().load();
        String url = ApiConnection.getInstance().getUrl() + "/units";
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnRequestFinishedUnits);
        request.SetHeader("Accept", "application/json; charset=UTF-8");
        request.SetHeader("X-Version", Application.version);
        request.SetHeader("X-Client-Authorization", "Basic <CLIENT_AUTHORIZATION>");
        // HTTP Basic auth expects Base64 of name:password, so the stored value is sent exactly as
        // saved.
        request.SetHeader("Authorization", "Basic " + PlayerPrefs.GetString("usernameAndPassword"));
        request.Send();
    }

    private void OnRequestFinishedUnits(HTTPRequest request, HTTPResponse response) {
        // On a null response or any status but 200, the units are not stored and the current
        // screen stays, with no message.
        if (response != null && response.StatusCode == StatusCodes.Ok) {
            // The body is unpacked as gzip unconditionally, so it must be gzip data.
            string decoded = GZipStream.UncompressString(response.Data);
            Model.getInstance().setUnits(JsonMapper.ToObject<Units>(new JsonReader(decoded)));
            open(castleOverview);
        }
    }

    public void openTrade(String castleId) {
        open(trade);
        TradeController controller = trade.GetComponent<TradeController>();
        controller.castleId = castleId;
        controller.init();
        controller.loadDuration(castleId);
    }

    public void openEspionage(String castleId) {
        open(espionage);
        EspionageController controller = espionage.GetComponent<EspionageController>();
        controller.castleId = castleId;
        controller.init();
        controller.loadDuration(castleId);
    }

    public void openRaid(String castleId) {
        open(raid);
    }

    public void openReinforcement(String castleId) {
        open(reinforcement);
    }

    public void openMissions() {
        open(missions);
    }

    public void openSurvey() {
        open(survey);
    }

    /// <summary>
    /// Sets each child of the screen's parent active only if it is the screen; opening Trade, for
    /// example, hides Map and CastleOverview. The screen needs a parent, because a null parent
    /// cannot be enumerated.
    /// </summary>
    private void open(GameObject screen) {
        foreach (Transform sibling in screen.transform.parent) {
            sibling.gameObject.SetActive(sibling.gameObject == screen);
        }
    }
}
