/*
 * Drives the trade screen that sends donkeys loaded with wood, stone and gold to another castle.
 * init sets slider limits from the cached units and warehouse, the donkey slider fixes the
 * available capacity, and each resource slider compares the summed selection against it.
 * loadDuration fetches and shows the travel time, and trade posts the selection to castleId, then
 * on 201 opens the missions screen and refreshes the cached units from the server.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BestHTTP;
using BestHTTP.Compression;
using BestHTTP.SignalR.Transports;
using BestHTTP.SignalR.JsonEncoders;
using Geotropolis;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP.Decompression.Zlib;
using Texture2DExt;
using System.Xml;


public class TradeController : MonoBehaviour {
    //donkey
    public Text durationText;
    public Slider donkey;
    public Text donkeyText;
    //resources
    public Slider wood;
    public Text woodText;
    public Slider stone;
    public Text stoneText;
    public Slider gold;
    public Text goldText;

    public Text availableCapacityText;
    public Text selectedCapacityText;

    public GameObject tradeButton;

    /// <summary>
    /// Target of trade(); set from outside, separately from the id passed to loadDuration.
    /// </summary>
    public string castleId;

    /// <summary>
    /// The Donkey entry of the unit configs, found in init; its capacity per donkey drives every
    /// capacity figure, and while it is null capacity counts as zero.
    /// </summary>
    private UnitConfig donkeyConfig;

    /// <summary>
    /// Re-enables the trade button, then, if units are cached, zeroes every slider and label, caps
    /// the donkey slider at the deployed donkey count and each resource slider at the warehouse
    /// stock. A castle must be in Model whenever units are.
    /// </summary>
    public void init()
    {
        tradeButton.GetComponent<LoadingIndicator>().hide();
        tradeButton.GetComponent<Button>().interactable = true;

        Units units = Model.getInstance().getUnits(); 

        if(units != null)
        {
            donkeyConfig = units.configs.Find(u => u.id.Equals("Donkey"));

            List<Unit> deployed = units.deployed;
            Unit donkeyUnit = deployed.Find(u => u.id.Equals("Donkey"));
        
            // With no deployed Donkey entry the maximum is 0, so no donkeys can be chosen.
            donkey.maxValue = donkeyUnit != null ? donkeyUnit.quantity : 0;
            donkey.minValue = 0;
            donkey.value = 0;

            donkeyText.text = "0";

            wood.value = 0;
            stone.value = 0;
            gold.value = 0;

            woodText.text = "0";
            stoneText.text = "0";
            goldText.text = "0";

            availableCapacityText.text = "0";
            selectedCapacityText.text = "0";

            //set max retrieve capacity
            ResourceContainer warehouse = Model.getInstance().getCastle().warehouse;

            wood.maxValue = warehouse.wood;
            stone.maxValue = warehouse.stone;
            gold.maxValue = warehouse.gold;
        }
    }

    /// <summary>
    /// Available capacity is capacity per donkey times the chosen count, e.g. 50 per donkey and 3
    /// donkeys give 150. Changing the donkey count clears the resource selection, so resources are
    /// picked again against the new capacity.
    /// </summary>
    public void OnSliderUpdateDonkey()
    {       
        if(donkeyConfig != null)
        {
        
            int maxCapacity = donkeyConfig.capacity * (int)donkey.value;
            
            donkeyText.text = donkey.value + string.Empty;
            availableCapacityText.text = maxCapacity + string.Empty;

            selectedCapacityText.text = "0";

            wood.value = 0;
            stone.value = 0;
            gold.value = 0;

            woodText.text = "0";
            stoneText.text = "0";
            goldText.text = "0";
        }
    }

    /// <summary>
    /// Sums the three slider values and truncates to int, e.g. 10 + 20 + 5 gives 35.
    /// </summary>
    private int aggregate(Slider s1, Slider s2, Slider s3)
    {
        return (int)(s1.value + s2.value + s3.value);
    }

    /// <summary>
    /// All three resource handlers share this logic: the total turns red when it exceeds capacity
    /// per donkey times donkeys, e.g. 160 selected against 150 available. The colour is the only
    /// capacity check made here.
    /// </summary>
    public void OnSliderUpdateWood(float value)
    {
        if(aggregate(wood,stone,gold) > (donkeyConfig != null ? donkeyConfig.capacity : 0) * (int)donkey.value)
        {
            selectedCapacityText.color = Color.red;
        }
        else
        {
            selectedCapacityText.color = Color.black;
        }

        selectedCapacityText.text = aggregate(wood,stone,gold) + string.Empty;

        woodText.text = wood.value + string.Empty;
    }

    public void OnSliderUpdateStone(float value)
    {
        if(aggregate(wood,stone,gold) > (donkeyConfig != null ? donkeyConfig.capacity : 0) * (int)donkey.value)
        {
            selectedCapacityText.color = Color.red;
        }
        else
        {
            selectedCapacityText.color = Color.black;
        }

        selectedCapacityText.text = aggregate(wood,stone,gold) + string.Empty;

        stoneText.text = stone.value + string.Empty;
    }

     public void OnSliderUpdateGold(float value)
    {
        if(aggregate(wood,stone,gold) > (donkeyConfig != null ? donkeyConfig.capacity : 0) * (int)donkey.value)
        {
            selectedCapacityText.color = Color.red;
        }
        else
        {
            selectedCapacityText.color = Color.black;
        }

        selectedCapacityText.text = aggregate(wood,stone,gold) + string.Empty;
        goldText.text = gold.value + string.Empty;
    }

    /// <summary>
    /// Asks the server for the travel time to the given castle; OnRequestFinished shows the result.
    /// </summary>
    public void loadDuration(string castleId)
    {

        HTTPRequest request = new HTTPRequest(new Uri(ApiConnection.getInstance().getUrl() + "/castle/" + castleId + "/duration"), HTTPMethods.Get,
                                                                                             OnRequestFinished);
        
        request.SetHeader("Accept", "application/json; charset=UTF-8");
        request.SetHeader("X-Version", Application.version);
        request.SetHeader("X-Client-Authorization", "Basic <CLIENT_CREDENTIALS>");
        request.SetHeader("Authorization", "Basic " + PlayerPrefs.GetString("usernameAndPassword"));

        request.Send();
    }

    void OnRequestFinished(HTTPRequest request, HTTPResponse response)
    {

        if(response != null && response.StatusCode == StatusCodes.Ok)
        {
            Duration duration = Decode(response.Data);
            // The duration arrives as an XML schema duration string; TotalHours is truncated to
            // int so days fold into hours, e.g. P1DT2H30M shows as 26h 30m 0s.
            TimeSpan ts = XmlConvert.ToTimeSpan(duration.duration);
            
            durationText.text = "" + (int)ts.TotalHours +"h " + ts.Minutes+"m " + ts.Seconds+"s";    
        }
    }

    /// <summary>
    /// Disables the button and shows its spinner until OnRequestFinishedTrade runs, then posts the
    /// donkey count and resource amounts, each truncated to int, as JSON.
    /// </summary>
    public void trade()
    {
        tradeButton.GetComponent<LoadingIndicator>().show();
        tradeButton.GetComponent<Button>().interactable = false;

        HTTPRequest request = new HTTPRequest(new Uri(ApiConnection.getInstance().getUrl() + "/missions/trades"), HTTPMethods.Post,
                                                                                             OnRequestFinishedTrade);
        
        request.SetHeader("Content-Type", "application/json; charset=UTF-8");
        request.SetHeader("X-Version", Application.version);
        request.SetHeader("X-Client-Authorization", "Basic <CLIENT_CREDENTIALS>");
        request.SetHeader("Authorization", "Basic " + PlayerPrefs.GetString("usernameAndPassword"));

        CreateTrade trade = new CreateTrade();
        trade.targetCastleId = castleId;
        trade.donkey = getDonkey();
        trade.resources = getResources();

        LitJsonEncoder encoder = new LitJsonEncoder();
        string json = encoder.Encode(trade);

        request.RawData = Encoding.UTF8.GetBytes(json);
        request.Send();
    }

    private Donkey getDonkey()
    {
        return new Donkey(){quantity = (int) donkey.value};
    }

    private ResourceContainer getResources()
    {
        return new ResourceContainer(){wood = (int) wood.value, stone = (int) stone.value, gold = (int) gold.value};
    }

    /// <summary>
    /// Restores the button for any outcome; only a 201 switches to the missions screen and reloads
    /// units from the server.
    /// </summary>
    void OnRequestFinishedTrade(HTTPRequest request, HTTPResponse response)
    {
        tradeButton.GetComponent<LoadingIndicator>().hide();
        tradeButton.GetComponent<Button>().interactable = true;

        if(response != null && response.StatusCode == StatusCodes.Created)
        {
            GameObject.Find("ScriptHolder").GetComponent<NavigationController>().openMissions();
            loadUnits();
        }
    }

    /// <summary>
    /// Response bodies are gzip-compressed JSON, decompressed before LitJson maps them; DecodeUnits
    /// does the same for Units.
    /// </summary>
    Duration Decode(byte[] stream)
    {
        string decoded = GZipStream.UncompressString(stream);
        LitJson.JsonReader jsonReader = new LitJson.JsonReader(decoded);
        Duration duration = LitJson.JsonMapper.ToObject<Duration>(jsonReader);

        return duration;
    }

    private void loadUnits()
    {

        HTTPRequest request = new HTTPRequest(new Uri(ApiConnection.getInstance().getUrl() + "/units"), HTTPMethods.Get,
                                                                                             OnRequestFinishedUnits);
        
        request.SetHeader("Accept", "application/json; charset=UTF-8");
        request.SetHeader("X-Version", Application.version);
        request.SetHeader("X-Client-Authorization", "Basic <CLIENT_CREDENTIALS>");
        request.SetHeader("Authorization", "Basic " + PlayerPrefs.GetString("usernameAndPassword"));

        request.Send();
    }

    /// <summary>
    /// On 200 the Units held by Model are replaced with the fresh copy; otherwise the old copy
    /// stays.
    /// </summary>
    void OnRequestFinishedUnits(HTTPRequest request, HTTPResponse response)
    {
        if(response != null && response.StatusCode == StatusCodes.Ok)
        {
          Units units = DecodeUnits(response.Data);
          Model.getInstance().setUnits(units);  
        }
    }

    Units DecodeUnits(byte[] stream)
    {
        string decoded = GZipStream.UncompressString(stream);
        LitJson.JsonReader jsonReader = new LitJson.JsonReader(decoded);
        Units units = LitJson.JsonMapper.ToObject<Units>(jsonReader);

        return units;
    }
}
