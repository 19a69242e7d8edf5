/*
 * Requests the player's castle from the server, stores it in Model and shows its warehouse wood,
 * stone and gold. load sends the request; on a 200 response the gzip-compressed JSON body is
 * decoded, saved with setCastle and rendered by initComponents, which can also be called alone to
 * redraw from the stored castle.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using BestHTTP;
using System.Text;
using BestHTTP.SignalR.JsonEncoders;
using Geotropolis;

public class WarehouseController : MonoBehaviour {

    public Text woodText;
    public Text stoneText;
    public Text goldText;

    public void load ()
    {
        // No method is given, so the request uses BestHTTP's default GET.
        HTTPRequest request = new HTTPRequest(new Uri(ApiConnection.getInstance().getUrl() + "/castle"), OnRequestFinished);
        request.SetHeader("Accept", "application/json; charset=UTF-8");
        request.SetHeader("X-Version", Application.version);
        request.SetHeader("X-Client-Authorization", "Basic <CLIENT_AUTHORIZATION>");
        request.SetHeader("Authorization", "Basic " + PlayerPrefs.GetString("usernameAndPassword"));
        request.Send();
    }
	
    private void OnRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        // No response or any non-200 status leaves the model and labels unchanged.
        if (response != null && response.StatusCode == StatusCodes.Ok)
        {
            Castle castle = Decode(response.Data);
            Model.getInstance().setCastle(castle);
            initComponents();
        }
    }

    private Castle Decode(byte[] stream)
    {
        string src = BestHTTP.Decompression.Zlib.GZipStream.UncompressString(stream);

        LitJson.JsonReader reader = new LitJson.JsonReader(src);
        return LitJson.JsonMapper.ToObject<Castle>(reader);
    }

    public void initComponents()
	{
		Castle castle = Model.getInstance().getCastle();
        woodText.text = castle.warehouse.wood + "";
        stoneText.text = castle.warehouse.stone + "";
        goldText.text = castle.warehouse.gold + "";
	}

}
