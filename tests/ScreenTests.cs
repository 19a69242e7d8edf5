/*
 * Checks screens that stand apart from the castle: paging the highscore, answering the login
 * survey, closing the error and confirm dialogs, and the loading indicator's fill. Some tests work
 * on components directly, calling showDialog or Engine.RunFrame instead of sending commands.
 */
using System.Linq;
using Geotropolis;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : GameTest
{
    private static string[] places()
    {
        // Reads each highscore entry's place text in the order of the content's children.
        return find("Canvas/Highscore/content").transform.Cast<Transform>().Select(t => t.GetComponent<ScoreBoxController>().placeText.text).ToArray();
    }

    [Fact]
    public void HighscorePagesThroughThePlaces()
    {
        login("alice", "wonderland");
        run("call Canvas/Highscore GameObject.SetActive True");
        // A page holds ten places, so the 12 castles fill places 1 to 10 first and 11 and 12 on
        // the next page.
        Assert.Equal(Enumerable.Range(1, 10).Select(p => p + ""), places());
        Assert.Equal("alice", text("Canvas/Highscore/content/1/playerNameText"));
        Assert.Equal(-60, find("Canvas/Highscore/content/1").transform.position.y);
        run("call Canvas/Highscore HighscoreController.next");
        Assert.Equal(new[] { "11", "12" }, places());
        run("call Canvas/Highscore HighscoreController.prev");
        Assert.Equal(Enumerable.Range(1, 10).Select(p => p + ""), places());
        // Searching for place 12 opens the page that holds it.
        run("set Canvas/Highscore/placeInputField 12", "call Canvas/Highscore HighscoreController.search");
        Assert.Equal(new[] { "11", "12" }, places());
    }

    [Fact]
    public void SurveyOfferedAtLoginPostsTheAnswersByQuestionId()
    {
        login("bob", "builder");
        Assert.True(shown("Canvas/Survey/Question0"));
        Assert.False(shown("Canvas/CastleOverview"));
        run("call Canvas/Survey SurveyController.next");
        // next and prev show one question at a time.
        Assert.Equal(new[] { false, true, false }, new[] { 0, 1, 2 }.Select(i => shown("Canvas/Survey/Question" + i)));
        run("call Canvas/Survey SurveyController.prev");
        Assert.True(shown("Canvas/Survey/Question0"));
        // Question1 maps to answer id 0 and Question8 to id 7. All 8 answers are posted with only
        // the three set ones marked, the survey flag is cleared and the overview opens.
        run("set Canvas/Survey/Question1/agree True", "set Canvas/Survey/Question2/disagree True", "set Canvas/Survey/Question8/neutral True");
        run("call Canvas/Survey SurveyController.finish");
        GameServer.Player bob = server.data.players[1];
        Assert.Equal(Enumerable.Range(0, 8), bob.answers.Select(q => q.id));
        Assert.True(bob.answers[0].agree && bob.answers[1].disAgree && bob.answers[7].neutral);
        Assert.Equal(3, bob.answers.Count(q => q.agree || q.disAgree || q.neutral));
        Assert.False(bob.survey);
        Assert.True(shown("Canvas/CastleOverview"));
    }

    [Fact]
    public void ErrorDialogClosesEmptied()
    {
        login("alice", "wrong");
        // Closing empties the title and the message as well as hiding the dialog.
        run("call ScriptHolder ErrorHandler.closeDialog");
        Assert.False(shown("ScriptHolder/ErrorDialog"));
        Assert.Equal("", text("ScriptHolder/ErrorDialog/title"));
        Assert.Equal("", text("ScriptHolder/ErrorDialog/message"));
    }

    [Fact]
    public void ConfirmDialogCallsItsListenerUntilClosed()
    {
        ConfirmHandler handler = find("ScriptHolder").GetComponent<ConfirmHandler>();
        int confirmed = 0;
        // The listener counts confirmations.
        handler.showDialog(new ConfirmDialog { title = "Leave?", message = "Your troops stay." }, () => confirmed++);
        Assert.Equal("Leave?", text("ScriptHolder/ConfirmDialog/title"));
        run("click ScriptHolder/ConfirmDialog/confirmButton");
        Assert.Equal(1, confirmed);
        run("call ScriptHolder ConfirmHandler.closeDialog");
        Assert.False(shown("ScriptHolder/ConfirmDialog"));
        Assert.Equal("", text("ScriptHolder/ConfirmDialog/message"));
        // Invoking the button's event directly after closing no longer reaches the listener, so
        // closing removes it.
        handler.confirmButton.onClick.Invoke();
        Assert.Equal(1, confirmed);
    }

    [Fact]
    public void LoadingIndicatorFillsAFifthEachSecondAndWraps()
    {
        run("call Canvas/Map GameObject.SetActive True", "call Canvas/Map/loadingIndicator LoadingIndicator.show");
        Image image = find("Canvas/Map/loadingIndicator/loadingImage").GetComponent<Image>();
        Assert.True(image.gameObject.activeSelf);
        // Right after show, the fill is already about a fifth.
        Assert.InRange(image.fillAmount, 0.18f, 0.22f);
        bool wrapped = false;
        // 100 frames of 0.05 s make 5 seconds, and at a fifth per second the fill has to come back
        // to exactly 0 at least once.
        for (int frame = 0; frame < 100; frame++)
        {
            Engine.RunFrame(0.05f, false, false, null);
            wrapped |= image.fillAmount == 0;
        }
        Assert.True(wrapped);
        run("call Canvas/Map/loadingIndicator LoadingIndicator.hide");
        Assert.False(image.gameObject.activeSelf);
    }
}
