/*
 * Steps through a list of question panels one at a time and posts the answers as a survey. Only
 * the panel at index i is active; next and prev move it, and finish reads the toggles of panels 1
 * through 8 and sends them, opening the castle overview once the server answers 201.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Geotropolis;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using BestHTTP.Compression;
using BestHTTP.SignalR.Transports;
using BestHTTP.SignalR.JsonEncoders;
using BestHTTP.Decompression.Zlib;
using Texture2DExt;

public class SurveyController : MonoBehaviour {
    public List<GameObject> questionContainers;
    private int i;

    private void Start()
    {
        i = 0;
        disableAll();
        questionContainers[0].SetActive(true);

    }

    /// <summary>
    /// The index is not clamped here; callers must keep it within questionContainers.
    /// </summary>
    public void next()
    {
        disableAll();
        this.i++;
        questionContainers[i].SetActive(true);
    }

    public void prev()
    {
        disableAll();
        this.i--;
        questionContainers[i].SetActive(true);
    }

    private void disableAll()
    {
        questionContainers.ForEach(q =>
        {
            q.SetActive(false);
        });
    }

    public void finish()
    {

        HTTPRequest request = new HTTPRequest(new Uri(ApiConnection.getInstance().getUrl() + "/survey"), HTTPMethods.Post,OnRequestFinished);
        request.SetHeader("Content-Type", "application/json; charset=UTF-8");
        request.SetHeader("X-Version", Application.version);
        request.SetHeader("X-Client-Authorization", "Basic <CLIENT_CREDENTIALS>");
        request.SetHeader("Authorization", "Basic " + PlayerPrefs.GetString("usernameAndPassword"));

        Survey survey = new Survey();
        List<Question> list = new List<Question>();
        // Panels 1 to 8 are read; panel 0 is not part of the answers.
        list.Add(getQuestionByGameObjectId(1));
        list.Add(getQuestionByGameObjectId(2));
        list.Add(getQuestionByGameObjectId(3));
        list.Add(getQuestionByGameObjectId(4));
        list.Add(getQuestionByGameObjectId(5));
        list.Add(getQuestionByGameObjectId(6));
        list.Add(getQuestionByGameObjectId(7));
        list.Add(getQuestionByGameObjectId(8));
        survey.questions = list;

        LitJsonEncoder encoder = new LitJsonEncoder();
        string json = encoder.Encode(survey);

        request.RawData = Encoding.UTF8.GetBytes(json);
        request.Send();
    }

    /// <summary>
    /// Only a 201 moves on to the castle overview; any other outcome leaves the survey on screen.
    /// </summary>
    void OnRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if(response != null && response.StatusCode == StatusCodes.Created){
            GameObject.Find("ScriptHolder").GetComponent<NavigationController>().openCastleOverview();
        }
    }

    /// <summary>
    /// Copies the three toggle states of the panel at the given index; the parameter shadows the
    /// field i.
    /// </summary>
    private Question getQuestionByGameObjectId(int i)
    {
        Question q = new Question();
        AnswerController c = questionContainers[i].GetComponent<AnswerController>();
        // Ids are shifted down by one, so panel 1 is sent as id 0 and panel 8 as id 7.
        q.id = i-1;

        q.agree = c.agree.isOn;
        q.disAgree = c.disagree.isOn;
        q.neutral = c.neutral.isOn;

        return q;
    }
}
