/*
 * Fills attack, defence and carry capacity labels for the unit named by unitId from the model each
 * time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using System;
using BestHTTP.SignalR.JsonEncoders;
using Geotropolis;

public class UnitConfigController : MonoBehaviour {

    public String unitId;
    public Text atkText;
    public Text defText;
    public Text carryCapacityText;

	void OnEnable () {
	    
        Units units = Model.getInstance().getUnits();

        // With no units loaded yet, the labels keep their previous text.
        if (units != null)
        {
            var unitConfig = units.configs.Find(c => c.id.Equals(unitId));
            atkText.text = unitConfig.atk + "";
            defText.text = unitConfig.def + "";
            carryCapacityText.text = unitConfig.capacity + "";
        }
	}
}
