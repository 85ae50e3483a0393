/*
 * Plays a one-time story dialogue when the player enters or stands in this trigger area. After the
 * dialogue finishes, it turns on and off the listed objects and can deactivate itself. The
 * collider is forced into trigger mode in Awake. hasPlayed is set only when ShowDialogue returns
 * true, so a refused request is tried again on later trigger events.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class StoryDialogueTrigger : MonoBehaviour
{
    [Header("Dialogue")]
    [SerializeField] private DialogueUI dialogueUI;
    [SerializeField] private Sprite portrait;
    [SerializeField, TextArea(2, 6)] private string[] lines;

    [Header("After Dialogue")]
    [SerializeField] private GameObject[] enableAfterDialogue;
    [SerializeField] private GameObject[] disableAfterDialogue;
    [SerializeField] private bool disableThisTrigger = true;

    private bool hasPlayed;

    private void Awake()
    {
        if (dialogueUI == null)
        {
            dialogueUI = FindFirstObjectByType<DialogueUI>();
        }

        GetComponent<Collider2D>().isTrigger = true;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        TryStartDialogue(other);
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        // This helps when the player is touching the trigger as the scene changes.
        TryStartDialogue(other);
    }

    private void TryStartDialogue(Collider2D other)
    {
        if (hasPlayed)
        {
            return;
        }

        // Only colliders on an object with a PlayerController, or one of its children, start the
        // dialogue.
        if (other.GetComponentInParent<PlayerController>() == null)
        {
            return;
        }

        if (dialogueUI == null)
        {
            return;
        }

        if (dialogueUI.ShowDialogue(lines, portrait, CompleteStoryEvent))
        {
            hasPlayed = true;
        }
    }

    private void CompleteStoryEvent()
    {
        // Null entries in either array are skipped.
        foreach (GameObject item in enableAfterDialogue)
        {
            if (item != null)
            {
                item.SetActive(true);
            }
        }

        foreach (GameObject item in disableAfterDialogue)
        {
            if (item != null)
            {
                item.SetActive(false);
            }
        }

        if (disableThisTrigger)
        {
            // Deactivating this object also stops any further trigger callbacks.
            gameObject.SetActive(false);
        }
    }
}
