/*
 * Drives the unit recruitment dialog: open looks up the unit's config and the Barracks building in
 * Model, shows costs and a bonus-reduced training time, and bounds the quantity slider by what the
 * warehouse can pay for. Slider changes rescale costs and time by quantity. train posts the unit
 * id and quantity as JSON; on success the handler replaces the model's training list, reloads the
 * warehouse and trainings views and closes, otherwise it shows an error dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using BestHTTP;
using BestHTTP.SignalR.JsonEncoders;
using Geotropolis;
using System.Linq;

public class RecruitUnitController : MonoBehaviour {

	public Text dialogTitle;
    public Text woodCost;
    public Text stoneCost;
    public Text goldCost;
    public Text duration;
    public Slider quantitySlider;
    public Text quantityText;
    public Image unitImage;

    private UnitConfig unitConfig;
    /// <summary>
    /// Per-unit training time after the barracks bonus, set in open and multiplied by quantity in
    /// OnSliderValueChange.
    /// </summary>
    private TimeSpan basicDuration;

    public void open(String unitId)
    {
        this.gameObject.SetActive(true);

        unitConfig = Model.getInstance().getUnits().configs.Find(u => u.id.Equals(unitId));
        Building barracks = Model.getInstance().getBuildings().Find(b => b.id.Equals("Barracks"));

        dialogTitle.text = "Recruit " + unitConfig.id;
        woodCost.text = unitConfig.cost.wood + "";
        stoneCost.text = unitConfig.cost.stone + "";
        goldCost.text = unitConfig.cost.gold + "";
        basicDuration = calcDuration(barracks, unitConfig);
        // (int)TotalHours keeps whole days in the hour count, so a 26h 5m duration shows as 26h 5m
        // rather than 2h 5m.
        duration.text = (int)basicDuration.TotalHours + "h " + basicDuration.Minutes + "m";

        unitImage.sprite = Resources.Load<Sprite>("Images/Units/" + unitConfig.id.ToLower());

        // The slider starts at one, matching the quantity text and the single-unit costs just
        // shown.
        quantitySlider.value = 1f;
        quantitySlider.minValue = 1f;
        quantitySlider.maxValue = calcMaxValue(Model.getInstance().getCastle().warehouse);
        quantityText.text = "1";
    }

    private int calcMaxValue(ResourceContainer warehouse) {
        // Integer division rounds down; with 250 wood at a cost of 100, wood allows 2 units, and
        // the smallest of the three counts is the maximum.
        int woodValue = warehouse.wood / unitConfig.cost.wood;
        int stoneValue = warehouse.stone / unitConfig.cost.stone;
        int goldValue = warehouse.gold / unitConfig.cost.gold;
        return Math.Min(Math.Min(woodValue, stoneValue), goldValue);
    }

    public void OnSliderValueChange()
    {
        float sliderValue = quantitySlider.value;
        quantityText.text = sliderValue + "";
        woodCost.text = (unitConfig.cost.wood * (int) sliderValue) + "";
        stoneCost.text = (unitConfig.cost.stone * (int) sliderValue) + "";
        goldCost.text = (unitConfig.cost.gold * (int) sliderValue) + "";
        // Scales ticks rather than minutes so no precision is lost; a 54m base at quantity 3 gives
        // 2h 42m.
        TimeSpan time = TimeSpan.FromTicks(basicDuration.Ticks * (int)sliderValue);
        duration.text = (int)time.TotalHours + "h " + time.Minutes + "m";
    }

    public void close()
    {
        this.gameObject.SetActive(false);
    }

    private TimeSpan calcDuration(Building barracks, UnitConfig unit)
    {
        TimeSpan noBonusDuration = System.Xml.XmlConvert.ToTimeSpan(unit.trainingDuration);

        double noBonusDurationMillis = noBonusDuration.TotalMilliseconds;
        // bonus is read as a percentage taken off the base time: PT1H with bonus 10 gives
        // 3,600,000 ms minus 360,000 ms, or 54 minutes.
        double bonus = (noBonusDurationMillis / 100d) * double.Parse(barracks.bonus);
        return TimeSpan.FromMilliseconds(noBonusDurationMillis - bonus);
    }

    public void train()
    {
        // POST to the trainings endpoint with basic auth built from the stored credentials; the
        // reply arrives in OnTrainingFinished.
        HTTPRequest request = new HTTPRequest(new Uri(ApiConnection.getInstance().getUrl() + "/units/trainings"), HTTPMethods.Post, OnTrainingFinished);
        request.SetHeader("Accept", "application/json; charset=UTF-8");
        request.SetHeader("Content-Type", "application/json; charset=UTF-8");
        request.SetHeader("X-Version", Application.version);
        request.SetHeader("X-Client-Authorization", "Basic <CLIENT_AUTHORIZATION>");
        request.SetHeader("Authorization", "Basic " + PlayerPrefs.GetString("usernameAndPassword"));

		Unit unit = new Geotropolis.Unit();
		unit.id = unitConfig.id;
		unit.quantity = (int)quantitySlider.value;

        // The body is the Unit encoded as JSON text and then as UTF-8 bytes.
        request.RawData = System.Text.Encoding.UTF8.GetBytes(new LitJsonEncoder().Encode(unit));
        request.Send();
    }

    /// <summary>
    /// Only status 200, status 400 and no response at all are acted on.
    /// </summary>
    private void OnTrainingFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response == null)
        {
            Error error = new Error();
            error.title = "Training failed";
            error.message = "No connection to the server. Please try again later.";
            GameObject.Find("ScriptHolder").GetComponent<ErrorHandler>().showDialog(error);
            return;
        }

        if (response.StatusCode == StatusCodes.Ok)
        {
            List<Training> trainings = Decode(response.Data);

            // Reusing the existing list via Clear keeps any held reference to it valid while its
            // contents are replaced by the server's list.
            if (Model.getInstance().getUnits().trainings == null)
            {
                Model.getInstance().getUnits().trainings = new List<Training>();
            }
            else
            {
                Model.getInstance().getUnits().trainings.Clear();
            }
            trainings.ForEach(nT => Model.getInstance().getUnits().trainings.Add(nT));
            
            // Both views reload so spent resources and the new training appear;
            // WarehouseController.load fetches the castle again.
            GameObject.FindWithTag("WarehouseHeader").GetComponent<WarehouseController>().load();
            GameObject.FindWithTag("Trainings").GetComponent<CurrentTrainingsController>().load();

            this.close();
        }

        if (response.StatusCode == StatusCodes.BadRequest)
        {
            Error e = DecodeError(response.Data);
            GameObject.Find("ScriptHolder").GetComponent<ErrorHandler>().showDialog(e);
        }
    }

    private Error DecodeError(byte[] stream)
    {
        // Response bodies are treated as gzip-compressed JSON and decompressed to a string before
        // LitJson maps them.
        string src = BestHTTP.Decompression.Zlib.GZipStream.UncompressString(stream);

        LitJson.JsonReader reader = new LitJson.JsonReader(src);
        return LitJson.JsonMapper.ToObject<Error>(reader);
    }

    private List<Training> Decode(byte[] stream)
    {
        string src = BestHTTP.Decompression.Zlib.GZipStream.UncompressString(stream);

        LitJson.JsonReader reader = new LitJson.JsonReader(src);
        return LitJson.JsonMapper.ToObject<List<Training>>(reader);
    }
}
