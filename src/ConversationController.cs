using System;
using UnityEngine;

/// <summary>
/// The conversation with another player. Its object stays active; show opens its dialog.
/// </summary>
public class ConversationController : MonoBehaviour {

    public GameObject conversationDialog;
    public String playerId;

    public void show(String playerId) {
        this.playerId = playerId;
        conversationDialog.SetActive(true);
    }
}
