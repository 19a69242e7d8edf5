/*
 * Holds the three toggles for one survey answer, read by SurveyController.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnswerController : MonoBehaviour {
    public Toggle agree;
    public Toggle disagree;
    public Toggle neutral;
}
