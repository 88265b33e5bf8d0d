/*
 * Stores the building that the building HUD assigns before calling UpdatePanel.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBuildingInfoPanel : MonoBehaviour
{
	public Building building;

	public void UpdatePanel(){
	}
}
