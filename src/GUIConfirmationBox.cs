using UnityEngine;
using UnityEngine.UI;

public class GUIConfirmationBox : MonoBehaviour
{
    public static GUIConfirmationBox instance;

    public Text messageText;
    public Text titleText;

    System.Action confirmAction;
    System.Action cancelAction;

    public static bool isOpen
    {
        get { return instance && instance.gameObject.activeSelf; }
    }

    // Public: GameGUI calls it while the box is still inactive.
    public void Awake()
    {
        instance = this;
    }

    public static void OpenBox(System.Action onConfirm, System.Action onCancel, string message, string title = null)
    {
        if (instance == null)
        {
            return;
        }

        instance.confirmAction = onConfirm;
        instance.cancelAction = onCancel;

        if (instance.messageText)
        {
            instance.messageText.text = message;
        }

        // Without a title the prefab's own title stays.
        if (title != null && instance.titleText)
        {
            instance.titleText.text = title;
        }

        instance.gameObject.SetActive(true);
    }

    // Hides without running either callback.
    public static void CloseBox()
    {
        if (instance == null)
        {
            return;
        }

        instance.confirmAction = null;
        instance.cancelAction = null;
        instance.gameObject.SetActive(false);
    }

    // Escape counts as cancel.
    public void CloseConfirmationBox()
    {
        ClickCancel();
    }

    public void ClickConfirm()
    {
        System.Action action = confirmAction;
        // Hidden first, so a callback may open the box again.
        CloseBox();

        if (action != null)
        {
            action();
        }

        SoundManager.PlayButtonClickSound();
    }

    public void ClickCancel()
    {
        System.Action action = cancelAction;
        CloseBox();

        if (action != null)
        {
            action();
        }

        SoundManager.PlayButtonClickSound();
    }
}
