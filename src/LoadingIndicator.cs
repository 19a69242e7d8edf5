/*
 * Shows a radial fill image that restarts from zero each time it is shown, and hides it on demand.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingIndicator : MonoBehaviour {

    public Image loadingImage;

    public void show()
    {
        loadingImage.gameObject.SetActive(true);
        loadingImage.fillAmount = 0;
    }

    public void hide()
    {
        loadingImage.gameObject.SetActive(false);
    }

	// Update is called once per frame
	void Update () {

        if(this.gameObject.activeSelf == true)
        {
            if(loadingImage.fillAmount < 1)
            {
                // Fill grows by 0.2 per second, so one sweep from 0 to 1 takes about five seconds
                // before wrapping to 0.
                loadingImage.fillAmount = loadingImage.fillAmount + Time.deltaTime * 0.2f;
            }
            else
            {
                loadingImage.fillAmount = 0;
            }
        }
	}
}
