/*
 * Shows a set list of dialogue lines with a portrait once, just after the scene starts, finding a
 * DialogueUI if none is assigned, and passes no completion callback.
 */
using System.Collections;
using UnityEngine;

public class StoryDialogueStarter : MonoBehaviour
{
    [SerializeField] private DialogueUI dialogueUI;
    [SerializeField] private Sprite portrait;
    [SerializeField, TextArea(2, 6)] private string[] lines;

    private IEnumerator Start()
    {
        // Give the dialogue UI one frame to wake up.
        yield return null;

        if (dialogueUI == null)
        {
            dialogueUI = FindFirstObjectByType<DialogueUI>();
        }

        if (dialogueUI != null)
        {
            dialogueUI.ShowDialogue(lines, portrait, null);
        }
    }
}
