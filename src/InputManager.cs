/*
 * Keeps one persistent InputManager, maps each InputFunction to a KeyCode through the live
 * settings, and answers Unity key queries for that binding. The static KeyDown, KeyUp and KeyHold
 * go through the singleton's GetKeyCode, while SetKey and CheckIdenticalKey change the same
 * settings object. CheckIdenticalKey and IsRestrictedKey use functionGroups by index: group 0 is
 * compared with every function, and group 2 relaxes the number-row and modifier rule. GetKeyName
 * supplies display text, and IsRestrictedKey also uses it to limit keys for the ability and skill
 * functions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class InputManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; every static helper goes through it.
    /// </summary>
    public static InputManager instance;
    /// <summary>
    /// Live bindings that GetKeyCode reads and SetKey overwrites in place.
    /// </summary>
    public InputSettings settings;
    /// <summary>
    /// Template that DefaultSettings copies from; this class never writes to it.
    /// </summary>
    public InputSettings defaultSettings;

    /// <summary>
    /// Order matters: index 0 is checked against every function, and index 2 marks functions that
    /// may use number keys and left Shift or Control.
    /// </summary>
    public List<InputFunctionGroup> functionGroups = new List<InputFunctionGroup>();

    /// <summary>
    /// The first instance becomes the singleton and survives scene loads; any later copy destroys
    /// its whole GameObject, so it should not carry other components that must persist.
    /// </summary>
    void Awake()
    {
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// With no manager alive, KeyDown, KeyUp and KeyHold return false rather than reading a
    /// binding.
    /// </summary>
    public static bool KeyDown(InputFunction function)
    {
        if (!instance)
            return false;

        return Input.GetKeyDown(instance.GetKeyCode(function));
    }

    public static bool KeyUp(InputFunction function)
    {
        if (!instance)
            return false;

        return Input.GetKeyUp(instance.GetKeyCode(function));
    }

    public static bool KeyHold(InputFunction function)
    {
        if (!instance)
            return false;

        return Input.GetKey(instance.GetKeyCode(function));
    }

    /// <summary>
    /// Linear lookup into settings; InputFunction.None or any value not listed falls through to
    /// KeyCode.None.
    /// </summary>
    public KeyCode GetKeyCode(InputFunction function)
    {
        if (function == InputFunction.Up)
            return settings.up;

        if (function == InputFunction.Down)
            return settings.down;

        if (function == InputFunction.Left)
            return settings.left;

        if (function == InputFunction.Right)
            return settings.right;

        if (function == InputFunction.ToggleControlMode)
            return settings.toggleControlMode;

        if (function == InputFunction.CamOrbitLeft)
            return settings.camOrbitLeft;

        if (function == InputFunction.CamOrbitRight)
            return settings.camOrbitRight;

        if (function == InputFunction.CamZoomIn)
            return settings.camZoomIn;

        if (function == InputFunction.CamZoomOut)
            return settings.camZoomOut;

        if (function == InputFunction.CamReset)
            return settings.camReset;

        if (function == InputFunction.TogglePause)
            return settings.togglePause;

        if (function == InputFunction.RotateBuilding)
            return settings.rotateBuilding;

        if (function == InputFunction.Block)
            return settings.block;

        if (function == InputFunction.Dash)
            return settings.dash;

        if (function == InputFunction.AttackGround)
            return settings.attackGround;

        if (function == InputFunction.CastAbility)
            return settings.castAbility;

        if (function == InputFunction.Skill1)
            return settings.skill1;

        if (function == InputFunction.Skill2)
            return settings.skill2;

        return KeyCode.None;
    }

    /// <summary>
    /// Mirror of GetKeyCode; a function with no branch here is left unchanged without any error.
    /// </summary>
    public void SetKey(InputFunction function, KeyCode key)
    {
        if (function == InputFunction.Up)
            settings.up = key;

        else if (function == InputFunction.Down)
            settings.down = key;

        else if (function == InputFunction.Left)
            settings.left = key;

        else if (function == InputFunction.Right)
            settings.right = key;

        else if (function == InputFunction.ToggleControlMode)
            settings.toggleControlMode = key;

        else if (function == InputFunction.CamOrbitLeft)
            settings.camOrbitLeft = key;

        else if (function == InputFunction.CamOrbitRight)
            settings.camOrbitRight = key;

        else if (function == InputFunction.CamZoomIn)
            settings.camZoomIn = key;

        else if (function == InputFunction.CamZoomOut)
            settings.camZoomOut = key;

        else if (function == InputFunction.CamReset)
            settings.camReset = key;

        else if (function == InputFunction.TogglePause)
            settings.togglePause = key;

        else if (function == InputFunction.RotateBuilding)
            settings.rotateBuilding = key;

        else if (function == InputFunction.Block)
            settings.block = key;

        else if (function == InputFunction.Dash)
            settings.dash = key;

        else if (function == InputFunction.AttackGround)
            settings.attackGround = key;

        else if (function == InputFunction.CastAbility)
            settings.castAbility = key;

        else if (function == InputFunction.Skill1)
            settings.skill1 = key;

        else if (function == InputFunction.Skill2)
            settings.skill2 = key;
    }

    /// <summary>
    /// Collects the candidate functions, then keeps only those bound to the same key as function,
    /// excluding function itself. For example, with group 0 {Up, Down} and group 1 {Block, Dash},
    /// and Dash and Block both on Space while Up is on W, the candidates are {Block, Dash, Up,
    /// Down} and the result is [Block]. If function is currently on KeyCode.None, every other
    /// unbound candidate also matches.
    /// </summary>
    public List<InputFunction> CheckIdenticalKey(InputFunction function, bool unbind = false)
    {
        List<InputFunction> functions = new List<InputFunction>();

        if (function == InputFunction.None || functionGroups.Count <= 0)
            return functions;

        foreach (InputFunctionGroup group in functionGroups)
        {
            // When function is in group 0, this holds for every group, so all functions become
            // candidates; otherwise only groups that contain function contribute.
            if (functionGroups[0].functions.Contains(function) || group.functions.Contains(function))
            {
                functions.AddRange(group.functions);
            }
        }

        // Group 0 is always a candidate, even when no other group contains function.
        functions.AddRange(functionGroups[0].functions);
        // Distinct removes repeats that appear when group 0 is also added in the loop.
        functions = functions.Distinct().ToList();

        functions.RemoveAll(obj => obj == function || GetKeyCode(obj) != GetKeyCode(function));

        // Unbinding sets the clashing functions to KeyCode.None, but the returned list still names
        // them so the caller can report what was cleared.
        if (unbind)
        {
            foreach (InputFunction func in functions)
                SetKey(func, KeyCode.None);
        }

        return functions;
    }

    /// <summary>
    /// Escape, Delete and the left and right mouse buttons are refused for every function, and the
    /// later checks depend on the function.
    /// </summary>
    public static bool IsRestrictedKey(KeyCode key, InputFunction function = InputFunction.None)
    {
        if (key == KeyCode.Escape)
            return true;

        if (key == KeyCode.Delete)
            return true;

        if(key == KeyCode.Mouse0)
            return true;

        if (key == KeyCode.Mouse1)
            return true;

        // For the three ability and skill functions, mouse buttons 2–6 pass, and any other key
        // passes only if its display name is one character long. For example, Q passes, while
        // Space is refused because its name "Space" has five characters.
        if(function == InputFunction.CastAbility || function == InputFunction.Skill1 || function == InputFunction.Skill2)
        {
            if(key != KeyCode.Mouse2 && key != KeyCode.Mouse3 && key != KeyCode.Mouse4 && key != KeyCode.Mouse5 && key != KeyCode.Mouse6)
                if(GetKeyName(key).Length > 1)
                    return true;
        }

        // Functions in group 2 skip the number-row and modifier ban below; with fewer than three
        // groups, that ban applies to every function.
        bool buttonMode = false;
        if (instance.functionGroups.Count > 2 && instance.functionGroups[2].functions.Contains(function))
            buttonMode = true;

        // For example, Skill1 on Alpha5 passes the length check because its name is "5", but it is
        // still refused here unless Skill1 is in group 2.
        if (!buttonMode)
        {
            if (key == KeyCode.Alpha0)
                return true;

            if (key == KeyCode.Alpha1)
                return true;

            if (key == KeyCode.Alpha2)
                return true;

            if (key == KeyCode.Alpha3)
                return true;

            if (key == KeyCode.Alpha4)
                return true;

            if (key == KeyCode.Alpha5)
                return true;

            if (key == KeyCode.Alpha6)
                return true;

            if (key == KeyCode.Alpha7)
                return true;

            if (key == KeyCode.Alpha8)
                return true;

            if (key == KeyCode.Alpha9)
                return true;

            if (key == KeyCode.LeftShift)
                return true;

            if (key == KeyCode.LeftControl)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Clone gives settings its own copy, so later SetKey calls leave defaultSettings unchanged.
    /// </summary>
    public void DefaultSettings()
    {
        settings = defaultSettings.Clone();
    }

    /// <summary>
    /// Builds a key string from the fixed prefix plus a per-function suffix; an unlisted function
    /// returns the prefix alone.
    /// </summary>
    public static string GetFunctionName(InputFunction function)
    {
        string text = "INPUT_FUNCTION_NAME_";

        if (function == InputFunction.Up)
            return text + "UP";

        if (function == InputFunction.Down)
            return text + "DOWN";

        if (function == InputFunction.Left)
            return text + "LEFT";

        if (function == InputFunction.Right)
            return text + "RIGHT";

        if (function == InputFunction.ToggleControlMode)
            return text + "TOGGLE_CONTROL_MODE";

        if (function == InputFunction.CamOrbitLeft)
            return text + "CAM_ORBIT_LEFT";

        if (function == InputFunction.CamOrbitRight)
            return text + "CAM_ORBIT_RIGHT";

        if (function == InputFunction.CamZoomIn)
            return text + "CAM_ZOOM_IN";

        if (function == InputFunction.CamZoomOut)
            return text + "CAM_ZOOM_OUT";

        if (function == InputFunction.CamReset)
            return text + "CAM_RESET";

        if (function == InputFunction.TogglePause)
            return text + "TOGGLE_PAUSE";

        if (function == InputFunction.RotateBuilding)
            return text + "ROTATE_BUILDING";

        if (function == InputFunction.Block)
            return text + "BLOCK";

        if (function == InputFunction.Dash)
            return text + "DASH";

        if (function == InputFunction.AttackGround)
            return text + "ATTACK_GROUND";

        if (function == InputFunction.CastAbility)
            return text + "CAST_ABILITY";

        if (function == InputFunction.Skill1)
            return text + "SKILL1";

        if (function == InputFunction.Skill2)
            return text + "SKILL2";

        return text;
    }

    /// <summary>
    /// Display text for a binding: "---" for unbound, a bare digit for number-row keys, named mouse
    /// buttons, and otherwise the enum name, such as "Space". IsRestrictedKey depends on the length
    /// of these strings.
    /// </summary>
    public static string GetKeyName(KeyCode key)
    {
        if (key == KeyCode.None)
            return "---";

        if (key == KeyCode.Alpha0)
            return "0";

        if (key == KeyCode.Alpha1)
            return "1";

        if (key == KeyCode.Alpha2)
            return "2";
            
        if (key == KeyCode.Alpha3)
            return "3";

        if (key == KeyCode.Alpha4)
            return "4";

        if (key == KeyCode.Alpha5)
            return "5";

        if (key == KeyCode.Alpha6)
            return "6";

        if (key == KeyCode.Alpha7)
            return "7";

        if (key == KeyCode.Alpha8)
            return "8";

        if (key == KeyCode.Alpha9)
            return "9";

        if (key == KeyCode.Mouse0)
            return "Left Mouse";

        if (key == KeyCode.Mouse1)
            return "Right Mouse";

        if (key == KeyCode.Mouse2)
            return "M3";

        if (key == KeyCode.Mouse3)
            return "M4";

        if (key == KeyCode.Mouse4)
            return "M5";

        if (key == KeyCode.Mouse5)
            return "M6";

        if (key == KeyCode.Mouse6)
            return "M7";

        return key.ToString();
    }

    /// <summary>
    /// Listed so that each index equals the digit on the key, which lets NumericKey return the
    /// index as the number.
    /// </summary>
    public static KeyCode[] numbericKeyCodes = new []
    {
        KeyCode.Alpha0,
        KeyCode.Alpha1,
        KeyCode.Alpha2,
        KeyCode.Alpha3,
        KeyCode.Alpha4,
        KeyCode.Alpha5,
        KeyCode.Alpha6,
        KeyCode.Alpha7,
        KeyCode.Alpha8,
        KeyCode.Alpha9
    };
}

public class NumericKey
{
    /// <summary>
    /// Scans Alpha0 upward and returns the first digit pressed this frame, so pressing 3 and 7
    /// together yields 3. It returns -1 when no number-row key went down.
    /// </summary>
    public static int pressNumbericKey
    {
        get
        {
            for (int i = 0; i < InputManager.numbericKeyCodes.Length; i++)
            {
                if (Input.GetKeyDown(InputManager.numbericKeyCodes[i]))
                {
                    return i;
                }   
            }
            return -1;
        }
    }
}
