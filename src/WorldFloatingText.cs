/*
 * Shows a world-space label that drifts along z, can track a transform, and destroys itself when
 * its countdown ends. SpawnFloatingText clones GameGUI's prefab and sets it up, Start adds it to
 * GameGUI's list, and Destroy removes it. All per-frame work stops while TimeManager's time scale
 * is zero or less.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class WorldFloatingText : MonoBehaviour
{

    public Transform textTransform;
    public Text text;
    public Transform followTransform;
    private Transform myTransform;
    public float floatSpeed = 3;
    public float duration = 3;


    // Use this for initialization
    void Awake()
    {

        myTransform = transform;

    }



    // Use this for initialization
    void Start()
    {
        GameGUI.instance.allWorldFloatingText.Add(this);
    }

    // Update is called once per frame
    void Update()
    {
        MainLogic();

    }
    void MainLogic()
    {
        // Returning early also stops the countdown, so paused time does not use up the duration.
        if (TimeManager.instance.timeScale <= 0)
        {
            return;
        }

        if (textTransform)
        {
            // Only the child's z changes: at speed 3 and 60 fps it gains 0.05 per frame. Following
            // moves the root, so the drift is kept.
            textTransform.position = new Vector3(textTransform.position.x, textTransform.position.y, textTransform.position.z + floatSpeed * Time.deltaTime);
        }

        if (followTransform)
        {
            myTransform.position = followTransform.position;
        }
        if (duration > 0)
        {
            duration -= Time.deltaTime;
        }
        else
        {
            Destroy();
        }
    }

    void Destroy()
    {
        if (GameGUI.instance.allWorldFloatingText.Contains(this))
        {
            GameGUI.instance.allWorldFloatingText.Remove(this);
        }
        Object.Destroy(gameObject);
    }

    public static WorldFloatingText SpawnFloatingText(string text, Vector3 position, Transform followTrans = null, int size = 10, Color color = new Color(), float speed = 3, float duration = 3)
    {
        // A default Color is all zeros, so passing transparent black explicitly also gives white.
        if (color == new Color())
        {
            color = Color.white;
        }
        // Empty text or a missing prefab returns null, so callers must check the result.
        if (text == string.Empty || GameGUI.instance.worldFloatingTextPrefab == null)
        {
            return null;
        }
        WorldFloatingText ft = Object.Instantiate(GameGUI.instance.worldFloatingTextPrefab, position, Quaternion.identity);

        ft.duration = duration;
        ft.floatSpeed = speed;
        ft.followTransform = followTrans;

        if (ft.text != null)
        {
            ft.text.text = text;
            ft.text.color = color;
            ft.text.fontSize = size;
        }
        return ft;
    }




}
