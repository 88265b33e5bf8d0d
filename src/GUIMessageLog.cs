/*
 * The static Message call adds a timed message to an on-screen log of at most maxMessages entries,
 * removing the oldest first. Each message gets its text, a color, an optional world location for a
 * jump button, and a lifetime that it counts down itself. Empty text, or a missing instance,
 * prefab or holder, adds nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIMessageLog : MonoBehaviour
{
    public static GUIMessageLog instance;

    public GUIMessageLogMessage messagePrefab;
    public Transform messageHolder;
    public Color defaultColor = Color.white;
    public float messageDuration = 8f;
    public int maxMessages = 6;

    List<GUIMessageLogMessage> messages = new List<GUIMessageLogMessage>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// An omitted color, or one passed as default(Color), is shown in defaultColor.
    /// </summary>
    public static void Message(string text, Vector3 location = default(Vector3), Color color = default(Color))
    {
        if (string.IsNullOrEmpty(text) || instance == null)
        {
            return;
        }

        instance.AddMessage(text, location, color);
    }

    void AddMessage(string text, Vector3 location, Color color)
    {
        if (messagePrefab == null || messageHolder == null)
        {
            return;
        }

        GUIMessageLogMessage message = Instantiate(messagePrefab, messageHolder);
        if (message.messageText)
        {
            message.messageText.text = text;
            message.messageText.color = color == default(Color) ? defaultColor : color;
        }

        // A zero location means the message points nowhere, so no jump button.
        message.hasLocation = location != Vector3.zero;
        // The location is stored even when it is zero; hasLocation alone decides whether the
        // button shows.
        message.location = location;
        message.LocationButtonLogic();
        message.durationTimer = messageDuration;
        message.gameObject.SetActive(true);

        // Messages fade out and destroy themselves, so the list can hold dead entries.
        messages.RemoveAll(obj => obj == null);
        messages.Add(message);

        // With a cap of 6 and six live messages, a seventh destroys the one at index 0, which is
        // the oldest.
        while (messages.Count > maxMessages)
        {
            Destroy(messages[0].gameObject);
            messages.RemoveAt(0);
        }
    }

    public static void ClearMessages()
    {
        if (instance == null)
        {
            return;
        }

        foreach (GUIMessageLogMessage message in instance.messages)
        {
            if (message)
            {
                Destroy(message.gameObject);
            }
        }

        instance.messages.Clear();
    }
}
