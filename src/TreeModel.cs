/*
 * Shows only the trunk while treetops are hidden in tactical mode, and only the full tree
 * otherwise; either model may be unassigned.
 */
using UnityEngine;

public class TreeModel : MonoBehaviour {

    public GameObject treeModel;
    public GameObject trunkModel;

    public void UpdateModel() {
        bool showTrunk = false;
        if (WorldMapManager.instance.hideTreetops && ControlManager.instance.controlMode == ControlMode.TacticalMode) {
            showTrunk = true;
        }

        if (trunkModel) {
            trunkModel.SetActive(showTrunk);
        }
        if (treeModel) {
            treeModel.SetActive(!showTrunk);
        }
    }

}
