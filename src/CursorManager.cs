/*
 * Each frame picks a cursor texture and a lock state from the shared ControlManager and GUI state,
 * icon first and lock second. Icon cases are checked in priority order: a pending cast ability,
 * then clear-land mode, then hovering an enemy squad while squads are selected, otherwise the
 * default icon.
 */
using UnityEngine;

public class CursorManager  : MonoBehaviour
{
	public CursorIcons icons;

	void Update(){
		CursorIconLogic();
		CursorLockLogic();
	}

	private void CursorIconLogic(){
		Texture2D iconTexture = icons.defaultIcon;

		ControlManager controlManager = ControlManager.instance;
		if(controlManager.castAbility != null){
			iconTexture = icons.castAbility;
		}else if(controlManager.clearLandMode){
			iconTexture = icons.clearLand;
		}else if (controlManager.selectedSquads.Count > 0 && controlManager.selectedSquads[0] != null && controlManager.hoverSquad != null && controlManager.hoverSquad.team != controlManager.selectedSquads[0].team){
			// The ranged icon needs both a ranged selection and hold-attack-move off; otherwise
			// the attack icon is used.
			if (controlManager.SelectedSquadsAreRanged() && !controlManager.holdAttackMove) {
				iconTexture = icons.attackRangedCommand;
			}else{
				iconTexture = icons.attackCommand;
			}
		}

		Cursor.SetCursor(iconTexture, Vector2.zero, CursorMode.Auto);
	}

	private void CursorLockLogic(){
		bool shouldLockCursor = false;
		// Any open menu, confirmation box or debrief screen forces an unlocked, visible cursor,
		// even in action mode, where the cursor is otherwise locked.
		if(GameGUI.instance.mainMenuActive || GUIConfirmationBox.isOpen || GUIDebriefScreen.isActive){
			// Unlock.
		}else if(ControlManager.instance.controlMode == ControlMode.ActionMode){
			// Lock.
			shouldLockCursor = true;
		}

		if(shouldLockCursor){
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		}else{
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}
	}
}

[System.Serializable]
public class CursorIcons{
	public Texture2D defaultIcon;
	public Texture2D clearLand;
	public Texture2D castAbility;
	public Texture2D attackCommand;
	public Texture2D attackRangedCommand;
}
