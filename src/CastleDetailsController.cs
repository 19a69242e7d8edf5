/*
 * Drives one reusable side panel that shows a castle's owner, score and picture and binds its
 * action buttons to that castle. show fills the panel and starts a slide-in, hide starts a
 * slide-out, and Update moves the panel each frame while a flag is set. When show is asked to hide
 * the map, the map is deactivated once the slide-in ends, and hide reactivates it and its panning.
 * Action buttons disappear for the logged-in player's own castle.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Geotropolis;

public class CastleDetailsController : MonoBehaviour {

    public Text playerNameText;
    public Text scorePointsText;
    public Text scorePlaceText;
    public Image castleImage;
    public Button raidButton;
    public Button tradeButton;
    public Button reinforcementButton;
    public Button conversationButton;
    public Button espionageButton;
    /// <summary>
    /// open and close are the animation flags; show and hide each set one and clear the other, so
    /// the two slides never run together.
    /// </summary>
    private bool open;
    private bool close;
    private int animationSpeed;
    private CastleInfo castleInfo;
    private bool hideMapInBackground;

    private void Start() {
        open = false;
        close = false;
        // Speed is in pixels per second, so a full slide across the screen takes about a third of
        // a second.
        animationSpeed = Screen.width * 3;
        transform.position = new Vector3(Screen.width, 0, 0);
    }

    private void Update() {
        if (open) {
            if (transform.position.x > 0) {
                float animationStep = Time.deltaTime * animationSpeed;
                transform.Translate(new Vector3(-animationStep, 0, 0));
            } else {
                // Snap to exactly 0 because the last step can overshoot past the left edge.
                transform.position = new Vector3(0, 0, 0);
                open = false;
                if (hideMapInBackground) {
                    GameObject.FindWithTag("ScriptHolder").GetComponent<NavigationController>().map.SetActive(false);
                }
            }
        }
        if (close) {
            if (transform.position.x < Screen.width) {
                float animationStep = Time.deltaTime * animationSpeed;
                transform.Translate(new Vector3(animationStep, 0, 0));
            } else {
                transform.position = new Vector2(Screen.width, 0);
                close = false;
            }
        }
    }

    public void show(CastleInfo castleInfo, Boolean hideMapInBackground) {
        this.hideMapInBackground = hideMapInBackground;
        this.castleInfo = castleInfo;
        playerNameText.text = castleInfo.ownerName;
        scorePointsText.text = castleInfo.score.points + " Points";
        int place = castleInfo.score.place;
        // Ordinal suffix: 11 to 13 in each hundred take "th" first, so 112 gives "112th", while 21
        // gives "21st", 22 gives "22nd" and 3 gives "3rd".
        String suffix = place % 100 / 10 == 1 ? "th" : place % 10 == 1 ? "st" : place % 10 == 2 ? "nd" : place % 10 == 3 ? "rd" : "th";
        scorePlaceText.text = place + suffix + " Place";
        castleImage.sprite = Resources.Load<Sprite>("Images/Castles/" + castleInfo.type.ToLower());
        this.open = true;
        this.close = false;
        NavigationController navigation = GameObject.Find("ScriptHolder").GetComponent<NavigationController>();
        // The panel is reused for every castle, so old handlers are removed first; otherwise one
        // click would also fire for previously shown castles. The conversation button is not
        // rebound because showConversation reads the stored castleInfo field.
        raidButton.onClick.RemoveAllListeners();
        reinforcementButton.onClick.RemoveAllListeners();
        tradeButton.onClick.RemoveAllListeners();
        espionageButton.onClick.RemoveAllListeners();
        raidButton.onClick.AddListener(() => { navigation.openRaid(castleInfo.id); });
        reinforcementButton.onClick.AddListener(() => { navigation.openReinforcement(castleInfo.id); });
        tradeButton.onClick.AddListener(() => { navigation.openTrade(castleInfo.id); });
        espionageButton.onClick.AddListener(() => { navigation.openEspionage(castleInfo.id); });
        disableButtonsIf(isMe(castleInfo.ownerName));
    }

    private void disableButtonsIf(Boolean isMe) {
        hideButton(raidButton, isMe);
        hideButton(tradeButton, isMe);
        hideButton(reinforcementButton, isMe);
        hideButton(conversationButton, isMe);
        hideButton(espionageButton, isMe);
    }

    private void hideButton(Button button, Boolean hide) {
        // Disabling the Button component stops clicks, while alpha 0 only hides it.
        // GetComponentsInChildren also returns the button's own Image, and every child image takes
        // the button image's whole colour, not only its alpha.
        button.enabled = !hide;
        Image btnImage = button.GetComponent<Image>();
        Color c = btnImage.color;
        c.a = hide ? 0 : 1f;
        btnImage.color = c;
        Image[] images = button.GetComponentsInChildren<Image>();
        foreach (Image img in images) {
            img.color = c;
        }
    }

    private Boolean isMe(String name) {
        String encodedUserCredentials = PlayerPrefs.GetString("usernameAndPassword");
        byte[] decodedUserCredentials = Convert.FromBase64String(encodedUserCredentials);
        String credentials = Encoding.UTF8.GetString(decodedUserCredentials);
        String loginUsername = credentials.Split(':')[0];
        return name.Equals(loginUsername);
    }

    public void showConversation() {
        GameObject.FindWithTag("Conversation").GetComponent<ConversationController>().show(castleInfo.ownerId);
    }

    public void hide() {
        this.close = true;
        this.open = false;
        // Only undo the map hiding that show requested; panels opened with false leave the map as
        // it was.
        if (hideMapInBackground) {
            GameObject.FindWithTag("ScriptHolder").GetComponent<NavigationController>().map.SetActive(true);
            GameObject.Find("Map").GetComponent<OnlineMapsTileSetControl>().allowUserControl = true;
        }
    }

}
