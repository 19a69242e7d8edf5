/*
 * Rebuilds a horizontal strip of training boxes from the cached units each time the object is
 * enabled. Old boxes are destroyed, the content rect is widened for the new count, and one box per
 * training is instantiated, filled and placed side by side.
 */
using System.Collections.Generic;
using Geotropolis;
using UnityEngine;
using UnityEngine.UI;

public class CurrentTrainingsController : MonoBehaviour {
	public GameObject trainingBoxPrefab;
	public GameObject content;

	void OnEnable()
	{
		load();
	}

	public void load()
	{
		Units units = Model.getInstance().getUnits();

		if(units != null)
		{
			List<Training> trainings = units.trainings;

			//clear content
			foreach(Transform child in content.transform)
			{
				GameObject.Destroy(child.gameObject);
			}

			if(trainings != null)
			{
				//promote layout
				RectTransform rt = content.GetComponent<RectTransform>();
				rt.offsetMax = new Vector2(0, rt.offsetMax.y);
				// Widens the content leftward by 130 per training, e.g. three trainings give
				// offsetMin.x of -390.
				rt.offsetMin = new Vector2(-1 * trainings.Count * 130,rt.offsetMin.y);


				float nextX = 65;// 65 = 1/2 training container   
				trainings.ForEach(t =>
				{
					GameObject trainingContainer = Instantiate(trainingBoxPrefab, new Vector3(nextX,0,0), Quaternion.identity);
					trainingContainer.GetComponent<TrainingBoxController>().finishedAt = System.DateTime.Parse(t.finishedAt);
					trainingContainer.GetComponent<TrainingBoxController>().unitImage.sprite = Resources.Load<Sprite>("Images/Units/"  + t.unit.id.ToLower());
					trainingContainer.GetComponent<TrainingBoxController>().quantityText.text = t.unit.quantity + string.Empty;

					// With worldPositionStays false, the position given to Instantiate is kept as
					// the local position inside content.
					trainingContainer.transform.SetParent(content.transform ,false);

					RectTransform rect = (RectTransform) trainingContainer.transform; 
					nextX += (rect.rect.width);
			});
		}
	}
}
}
