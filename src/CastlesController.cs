/*
 * Loads the castles around the map's current centre and shows each as a 3D marker with a sprite
 * for its castle type. Every mouse-button release while the map object is active calls init, which
 * sends the position and zoom. The response replaces all markers tagged "castle". A loading
 * indicator covers the request, and a warning appears when there is no response or a 400 reply.
 */
using BestHTTP;
using BestHTTP.Decompression.Zlib;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Geotropolis;

public class CastlesController : MonoBehaviour {

    public GameObject castlePrefab;
    public GameObject warning;
    public GameObject loadingIndicator;
    private float time;

    void Start() {
        GetComponent<OnlineMaps>().zoom = 5;
    }

    void Update() {
        // Releasing the button ends a pan or tap, so the castle list is fetched again for the new
        // view on every release.
        if (this.gameObject.activeSelf && Input.GetMouseButtonUp(0)) {
            init();
        }
    }

    public void init() {
        loadingIndicator.GetComponent<LoadingIndicator>().show();
        warning.SetActive(false);
        OnlineMaps map = GetComponent<OnlineMaps>();
        double longitude = 0d;
        double latitude = 0d;
        map.GetPosition(out longitude, out latitude);
        String url = ApiConnection.getInstance().getUrl() + "/locations/castles?lat=" + latitude + "&long=" + longitude + "&zoom=" + map.zoom;
        HTTPRequest request = new HTTPRequest(new Uri(url), BestHTTP.HTTPMethods.Get, OnRequestFinished);
        request.SetHeader("Accept", "application/json; charset=UTF-8");
        request.SetHeader("X-Version", Application.version);
        request.SetHeader("X-Client-Authorization", "Basic <CLIENT_AUTHORIZATION>");
        request.SetHeader("Authorization", "Basic " + PlayerPrefs.GetString("usernameAndPassword"));
        request.Send();
    }

    void OnRequestFinished(HTTPRequest request, HTTPResponse response) {
        loadingIndicator.GetComponent<LoadingIndicator>().hide();
        if (response == null || response.StatusCode == StatusCodes.BadRequest) {
            warning.SetActive(true);
            return;
        }
        if (response.StatusCode == StatusCodes.Ok) {
            List<CastleInfo> castles = Decode(response.Data);

            OnlineMapsTileSetControl control = GetComponent<OnlineMapsTileSetControl>();
            // Old markers are removed before the new ones are added, so moving the map does not
            // stack duplicates.
            control.RemoveAllMarker3DWithTag("castle");
            foreach(CastleInfo castle in castles) {
                // The marker position is given as (longitude, latitude), x before y.
                OnlineMapsMarker3D marker = control.AddMarker3D(new Vector2((float)castle.position.longitude, (float)castle.position.latitude), castlePrefab, "castle");
                marker.instance.GetComponent<CastleController>().castle = castle;
                marker.instance.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Images/Castles/" + castle.type.ToLower());
            }
        }
    }

    private List<CastleInfo> Decode(byte[] stream) {
        // The response body is expected to be gzip-compressed JSON; UncompressString unpacks it
        // before LitJson maps it.
        string decoded = GZipStream.UncompressString(stream);
        JsonReader reader = new JsonReader(decoded);
        return JsonMapper.ToObject<List<CastleInfo>>(reader);
    }
}
