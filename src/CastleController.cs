/*
 * Marks a castle marker as the player's own and opens the shared castle details panel when the
 * marker is clicked. The login name is the part before the first colon of the base64-decoded
 * "name:password" string that the login screen saved.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Geotropolis;

public class CastleController : MonoBehaviour {

    public CastleInfo castle;
    public GameObject ownerShip;

    private void Start() {
        String encodedUserCredentials = PlayerPrefs.GetString("usernameAndPassword");
        byte[] decodedUserCredentials = Convert.FromBase64String(encodedUserCredentials);
        String credentials = Encoding.UTF8.GetString(decodedUserCredentials);
        String loginUsername = credentials.Split(':')[0];
        ownerShip.SetActive(castle.ownerName.Equals(loginUsername));
    }

    private void OnMouseOver() {
        if (Input.GetMouseButtonDown(0)) {
            // Map panning is switched off while the panel is open; the panel's hide restores it.
            GameObject.Find("Map").GetComponent<OnlineMapsTileSetControl>().allowUserControl = false;
            GameObject.FindWithTag("CastleDetails").GetComponent<CastleDetailsController>().show(castle, true);
        }
    }

}
