/*
 * Shows one page of the highscore list as rows in a scroll content, loaded from the server by
 * place. Opening the view loads the default page. next and prev ask for the page just beyond the
 * highest or below the lowest place now shown, and search jumps to a typed place. Each reply
 * replaces all rows and updates minPlace and maxPlace, which the paging calls read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using BestHTTP;
using System;
using LitJson;
using BestHTTP.Decompression.Zlib;
using System.Linq;
using Geotropolis;

public class HighscoreController : MonoBehaviour {

    public GameObject scoreBoxPrefab;
    public GameObject content;
    public InputField placeInputField;
    /// <summary>
    /// Lowest and highest place on the current page; both stay 0 until a non-empty page arrives.
    /// </summary>
    private int minPlace;
    private int maxPlace;

    private void OnEnable() {
        load();
    }

    public void next() {
        load(maxPlace+1);
    }

    public void prev() {
        load(minPlace-1);
    }

    public void search() {
        int place;
        // Text that is not an integer is ignored and no request is sent.
        if (int.TryParse(placeInputField.text, out place)) {
            load(place);
        }
    }

    public void load(int place) {
        String url = ApiConnection.getInstance().getUrl() + "/highscore?place=" + place;
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnRequestFinished);
        request.SetHeader("Accept", "application/json; charset=UTF-8");
        request.SetHeader("X-Version", Application.version);
        request.SetHeader("X-Client-Authorization", "Basic <CLIENT_AUTHORIZATION>");
        request.SetHeader("Authorization", "Basic " + PlayerPrefs.GetString("usernameAndPassword"));
        request.Send();
    }

    public void load() {
        String url = ApiConnection.getInstance().getUrl() + "/highscore";
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnRequestFinished);
        request.SetHeader("Accept", "application/json; charset=UTF-8");
        request.SetHeader("X-Version", Application.version);
        request.SetHeader("X-Client-Authorization", "Basic <CLIENT_AUTHORIZATION>");
        request.SetHeader("Authorization", "Basic " + PlayerPrefs.GetString("usernameAndPassword"));
        request.Send();
    }

    private void OnRequestFinished(HTTPRequest request, HTTPResponse response) {
        if (response != null && response.StatusCode == StatusCodes.Ok) {
            List<CastleInfo> castleList = Decode(response.Data);
            foreach (Transform child in content.transform) {
                // Destroy takes effect at the end of the frame, so the old rows still exist while
                // the new ones are added.
                Destroy(child.gameObject);
            }
            RectTransform contentRect = content.GetComponent<RectTransform>();
            contentRect.offsetMax = new Vector2(contentRect.offsetMax.x, 0);
            // Content height is 60 per row plus one extra row: 10 rows set the bottom offset to
            // -660.
            contentRect.offsetMin = new Vector2(contentRect.offsetMin.x, (castleList.Count * -60)-60);
            castleList = castleList.OrderBy(o => o.score.place).ToList();
            float padding = 0;
            foreach (CastleInfo castleInfo in castleList) {
                // Rows stack downward: each row's local y is the negative sum of the heights of
                // the rows before it. The value stays local because SetParent is called with
                // worldPositionStays false.
                GameObject scoreBoxObject = Instantiate(scoreBoxPrefab, new Vector3(0, padding, 0), Quaternion.identity);
                scoreBoxObject.GetComponent<ScoreBoxController>().placeText.text = castleInfo.score.place + "";
                scoreBoxObject.GetComponent<ScoreBoxController>().castleInfo = castleInfo;
                scoreBoxObject.GetComponent<ScoreBoxController>().playerNameText.text = castleInfo.ownerName;
                scoreBoxObject.GetComponent<ScoreBoxController>().scoreText.text = castleInfo.score.points + "";
                scoreBoxObject.GetComponent<ScoreBoxController>().castleImage.sprite = Resources.Load<Sprite>("Images/Castles/" + castleInfo.type.ToLower());
                scoreBoxObject.transform.SetParent(this.content.transform, false);
                RectTransform rectTransform = (RectTransform)scoreBoxObject.transform;
                padding -= rectTransform.rect.height;
            }
            // An empty page keeps the previous bounds, so next or prev requests the same neighbour
            // of the old page again.
            if (castleList.Count > 0) {
                this.minPlace = castleList[0].score.place;
                this.maxPlace = castleList[castleList.Count - 1].score.place;
            }
        }
    }

    private List<CastleInfo> Decode(byte[] stream) {
        string decoded = GZipStream.UncompressString(stream);
        JsonReader reader = new JsonReader(decoded);
        return JsonMapper.ToObject<List<CastleInfo>>(reader);
    }
}
