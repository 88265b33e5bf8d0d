/*
 * Serializable set of key bindings with one KeyCode field per input action. InputManager reads and
 * writes these fields by InputFunction, and Clone makes the independent copy used to restore
 * defaults.
 */
using System;
using UnityEngine;

[Serializable]
public class InputSettings
{
    public KeyCode up;
    public KeyCode down;
    public KeyCode left;
    public KeyCode right;

    public KeyCode toggleControlMode;

    public KeyCode camOrbitLeft;
    public KeyCode camOrbitRight;
    public KeyCode camZoomIn;
    public KeyCode camZoomOut;
    public KeyCode camReset;

    public KeyCode togglePause;

    public KeyCode rotateBuilding;

    public KeyCode block;
    public KeyCode dash;
    public KeyCode attackGround;

    public KeyCode castAbility;

    public KeyCode skill1;
    public KeyCode skill2;

    /// <summary>
    /// All fields start at the enum's zero value, KeyCode.None, so a new instance has every action
    /// unbound.
    /// </summary>
    public InputSettings()
    {
    }

    /// <summary>
    /// Copies field by field, and because KeyCode is a value type the copy shares nothing with the
    /// source. A field added to the class but not copied here is lost when defaults are restored.
    /// </summary>
    public InputSettings Clone()
    {
        var newSetting = new InputSettings();

        newSetting.up = up;
        newSetting.down = down;
        newSetting.left = left;
        newSetting.right = right;

        newSetting.toggleControlMode = toggleControlMode;

        newSetting.camOrbitLeft = camOrbitLeft;
        newSetting.camOrbitRight = camOrbitRight;
        newSetting.camZoomIn = camZoomIn;
        newSetting.camZoomOut = camZoomOut;
        newSetting.camReset = camReset;

        newSetting.togglePause = togglePause;
        newSetting.rotateBuilding = rotateBuilding;

        newSetting.block = block;
        newSetting.dash = dash;
        newSetting.attackGround = attackGround;

        newSetting.castAbility = castAbility;

        newSetting.skill1 = skill1;
        newSetting.skill2 = skill2;
        return newSetting;
    }
}
