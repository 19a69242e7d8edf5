/*
 * Holds a confirm dialog's title and message, and shows them with a confirm-button callback that
 * is attached on open and detached on close.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Geotropolis
{
    public class ConfirmDialog
    {
        public string message;
        public string title;
    }
}

public class ConfirmHandler : MonoBehaviour {
	
	public GameObject confirmDialog;
    public Text title;
    public Text message;
    public Button confirmButton;

	/// <summary>
	/// Kept so closeDialog removes the same listener showDialog added; otherwise callbacks would
	/// pile up on the button and run again later.
	/// </summary>
	private UnityAction onConfirm;
	
	public void closeDialog()
	{
		title.text = string.Empty;
        message.text = string.Empty;
        confirmButton.onClick.RemoveListener(onConfirm);
		confirmDialog.SetActive(false);
	}
	
	public void showDialog(Geotropolis.ConfirmDialog confirm, UnityAction onConfirm)
	{
		title.text = confirm.title;
		message.text = confirm.message;
        confirmButton.onClick.AddListener(onConfirm);
        this.onConfirm = onConfirm;
		confirmDialog.SetActive (true);
	}
}
