/*
 * One highscore row; clicking it opens the shared castle details panel for its castle without
 * hiding the map behind it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Geotropolis;

public class ScoreBoxController : MonoBehaviour {

    public Text placeText;
    public Text playerNameText;
    public Text scoreText;
    public Image castleImage;
    public CastleInfo castleInfo;

    public void showCastleDetails() {
        GameObject.FindWithTag("CastleDetails").GetComponent<CastleDetailsController>().show(castleInfo, false);
    }

}
