/*
 * Runs the scout mission dialog: a slider picks how many deployed scouts to send to a target
 * castle, a GET shows the travel time, and a POST starts the mission. After a 201 Created reply,
 * the missions view opens and the units list is fetched again and stored in the shared Model, so
 * scout counts match the server. The espionage button shows a loading indicator and cannot be used
 * while the POST is pending. loadDuration takes the castle id as an argument, but spy uses the
 * public castleId field, so both must be given the same id.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

using BestHTTP;
using LitJson;
using BestHTTP.Decompression.Zlib;
using System.Xml;
using BestHTTP.SignalR.JsonEncoders;
using Geotropolis;

public class EspionageController : MonoBehaviour {

    public Text scoutQuantityText;
    public Slider scoutSlider;
    public Text durationText;
    public GameObject espionageButton;
    public string castleId;

    public void init() {
        espionageButton.GetComponent<LoadingIndicator>().hide();
        espionageButton.GetComponent<Button>().interactable = true;
        Units units = Model.getInstance().getUnits();
        if (units != null) {
            List<Unit> deployedUnits = units.deployed;
            // The slider maximum is the quantity of the deployed unit with id "Scout", or 0 when
            // none is deployed. If the Model has no units yet, the slider is left unchanged.
            Unit scoutUnit = deployedUnits.Find(u => u.id.Equals("Scout"));
            this.scoutSlider.maxValue = scoutUnit != null ? scoutUnit.quantity : 0;
            this.scoutSlider.minValue = 0;
            this.scoutSlider.value = 0;
        }
    }

    public void OnSliderUpdateScout() {
        scoutQuantityText.text = scoutSlider.value + "";
    }

    public void loadDuration(String castleId) {
        String url = ApiConnection.getInstance().getUrl() + "/castle/" + castleId + "/duration";
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnRequestFinished);
        request.SetHeader("Accept", "application/json; charset=UTF-8");
        request.SetHeader("X-Version", Application.version);
        request.SetHeader("X-Client-Authorization", "Basic <CLIENT_AUTHORIZATION>");
        request.SetHeader("Authorization", "Basic " + PlayerPrefs.GetString("usernameAndPassword"));
        request.Send();
    }

    private void OnRequestFinished(HTTPRequest request, HTTPResponse response) {
        if (response != null && response.StatusCode == StatusCodes.Ok) {
            Duration duration = Decode(response.Data);
            // The duration is parsed as an xs:duration string. Hours are truncated from TotalHours
            // so days fold into hours: "P1DT2H5M" gives "26h 5m 0s".
            TimeSpan timespan = System.Xml.XmlConvert.ToTimeSpan(duration.duration);
            durationText.text = (int)timespan.TotalHours + "h " + timespan.Minutes + "m " + timespan.Seconds + "s";
        }
    }

    private Duration Decode(byte[] stream) {
        string decoded = GZipStream.UncompressString(stream);
        JsonReader reader = new JsonReader(decoded);
        return JsonMapper.ToObject<Duration>(reader);
    }

    public void spy() {
        espionageButton.GetComponent<LoadingIndicator>().show();
        espionageButton.GetComponent<Button>().interactable = false;
        String url = ApiConnection.getInstance().getUrl() + "/missions/scouts";
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, OnRequestFinishedEspionage);
        request.SetHeader("Content-Type", "application/json; charset=UTF-8");
        request.SetHeader("X-Version", Application.version);
        request.SetHeader("X-Client-Authorization", "Basic <CLIENT_AUTHORIZATION>");
        request.SetHeader("Authorization", "Basic " + PlayerPrefs.GetString("usernameAndPassword"));
        CreateEspionage espionage = new CreateEspionage();
        Scout scout = new Scout();
        // The slider value is cast to int, so a fractional value is truncated.
        scout.quantity = (int)scoutSlider.value;
        espionage.scout = scout;
        espionage.targetCastleId = castleId;
        request.RawData = Encoding.UTF8.GetBytes(new LitJsonEncoder().Encode(espionage));
        request.Send();
    }

    private void OnRequestFinishedEspionage(HTTPRequest request, HTTPResponse response) {
        espionageButton.GetComponent<LoadingIndicator>().hide();
        // The button is re-enabled whatever the outcome; only a 201 has further effects, and other
        // replies are dropped without notice.
        espionageButton.GetComponent<Button>().interactable = true;
        if (response != null && response.StatusCode == StatusCodes.Created) {
            GameObject.Find("ScriptHolder").GetComponent<NavigationController>().openMissions();
            // Sending scouts reduces the deployed units, so the cached list is refreshed.
            loadUnits();
        }
    }

    private void loadUnits() {
        String url = ApiConnection.getInstance().getUrl() + "/units";
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnRequestFinishedUnits);
        request.SetHeader("Accept", "application/json; charset=UTF-8");
        request.SetHeader("X-Version", Application.version);
        request.SetHeader("X-Client-Authorization", "Basic <CLIENT_AUTHORIZATION>");
        request.SetHeader("Authorization", "Basic " + PlayerPrefs.GetString("usernameAndPassword"));
        request.Send();
    }

    private void OnRequestFinishedUnits(HTTPRequest request, HTTPResponse response) {
        if (response != null && response.StatusCode == StatusCodes.Ok) {
            Units units = DecodeUnits(response.Data);
            Model.getInstance().setUnits(units);
        }
    }

    private Units DecodeUnits(byte[] stream) {
        string decoded = GZipStream.UncompressString(stream);
        JsonReader reader = new JsonReader(decoded);
        return JsonMapper.ToObject<Units>(reader);
    }

}
