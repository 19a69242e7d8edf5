/*
 * Checks a username and password against the server and, on success, saves them for every later
 * request and enters the game. The credentials are sent as HTTP Basic "name:password" in base64.
 * Only after a 200 reply are they stored under the PlayerPrefs key that other controllers read for
 * their Authorization header and for the current player name. A missing response and 400 and 401
 * replies each show an error dialog; other status codes do nothing.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using BestHTTP;
using LitJson;
using BestHTTP.Decompression.Zlib;
using Geotropolis;

public class Login : MonoBehaviour {

    public InputField usernameInputField;
    public InputField passwordInputField;

    private void OnEnable() {
        usernameInputField.text = String.Empty;
        passwordInputField.text = String.Empty;
    }

    public void login() {
        // Both fields must be non-empty; otherwise the button does nothing.
        if (!usernameInputField.text.Equals(String.Empty) && !passwordInputField.text.Equals(String.Empty)) {
            loadPlayer();
        }
    }

    private void loadPlayer() {
        String url = ApiConnection.getInstance().getUrl() + "/player";
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnRequestFinished);
        request.SetHeader("X-Version", Application.version);
        request.SetHeader("Accept", "application/json; charset=UTF-8");
        request.SetHeader("X-Client-Authorization", "Basic <CLIENT_AUTHORIZATION>");
        request.SetHeader("Authorization", "Basic " + getEncodedUserCredentials());
        request.Send();
    }

    public void OnRequestFinished(HTTPRequest request, HTTPResponse response) {
        if (response == null) {
            Error error = new Error();
            error.title = "Login failed";
            error.message = "No connection to the server. Please try again later.";
            GameObject.Find("ScriptHolder").GetComponent<ErrorHandler>().showDialog(error);
            return;
        }
        if (response.StatusCode == StatusCodes.Ok) {
            PlayerPrefs.SetString("usernameAndPassword", getEncodedUserCredentials());
            PlayerPrefs.Save();
            // The new-message count is read before navigation. Then the castle overview opens and,
            // if the server reports an available survey, the survey opens after it.
            setCountNewMessages(response);
            GameObject.Find("ScriptHolder").GetComponent<NavigationController>().openCastleOverview();
            String surveyAvailable = response.GetFirstHeaderValue("X-SURVEY-AVAILABLE");
            if ("true".Equals(surveyAvailable)) {
                GameObject.Find("ScriptHolder").GetComponent<NavigationController>().openSurvey();
            }
        }
        if (response.StatusCode == StatusCodes.BadRequest) {
            Error error = Decode(response.Data);
            GameObject.Find("ScriptHolder").GetComponent<ErrorHandler>().showDialog(error);
        }
        if (response.StatusCode == StatusCodes.Unauthorized) {
            Error error = new Error();
            error.title = "Login failed";
            error.message = "Username or password incorrect.";
            GameObject.Find("ScriptHolder").GetComponent<ErrorHandler>().showDialog(error);
        }
    }

    private Error Decode(byte[] stream) {
        string decoded = GZipStream.UncompressString(stream);
        JsonReader reader = new JsonReader(decoded);
        return JsonMapper.ToObject<Error>(reader);
    }

    private void setCountNewMessages(HTTPResponse response) {
        string countNewMessages = response.GetFirstHeaderValue("X-CNT-NEW-MESSAGES");
        if (countNewMessages != null) {
            // int.Parse throws if the header is present but is not an integer.
            Model.getInstance().setCountNewMessages(int.Parse(countNewMessages));
        }
    }

    private String getEncodedUserCredentials() {
        // For example "user" and "pw" encode the bytes of "user:pw"; readers split on ':' and take
        // the first part to get the name back.
        byte[] bytes = Encoding.UTF8.GetBytes(usernameInputField.text + ":" + passwordInputField.text);
        return Convert.ToBase64String(bytes);
    }
}
