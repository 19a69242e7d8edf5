/*
 * Shows and hides an error panel, copying an Error's title and message into its text fields and
 * blanking them on close.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorHandler : MonoBehaviour {

	public GameObject errorDialog;
	public Text title;
	public Text message;
	
	public void closeDialog()
	{
		title.text = string.Empty;
		message.text = string.Empty;
		errorDialog.SetActive(false);
	}
	
	public void showDialog(Geotropolis.Error error)
	{
		title.text = error.title;
		message.text = error.message;

        errorDialog.SetActive(true);
	}
}
