using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a story dialogue one line at a time in a panel with a portrait. Submit moves to the next
/// line; after the last one the panel closes and the caller's callback runs.
/// </summary>
public class DialogueUI : MonoBehaviour
{
    [Header("View")]
    [SerializeField] private GameObject panel;
    [SerializeField] private Text lineText;
    [SerializeField] private Image portraitImage;

    private string[] lines;
    private int lineIndex;
    private System.Action onComplete;

    private void Awake()
    {
        panel.SetActive(false);
    }

    /// <summary>
    /// Opens the dialogue and returns true, or returns false and shows nothing while another one is
    /// open or when there are no lines, so that callers can ask again later.
    /// </summary>
    public bool ShowDialogue(string[] dialogueLines, Sprite portrait, System.Action onDialogueComplete)
    {
        if (lines != null || dialogueLines == null || dialogueLines.Length == 0)
        {
            return false;
        }

        lines = dialogueLines;
        lineIndex = 0;
        onComplete = onDialogueComplete;
        portraitImage.sprite = portrait;
        lineText.text = lines[0];
        panel.SetActive(true);
        return true;
    }

    private void Update()
    {
        if (lines == null || !Input.GetButtonDown("Submit"))
        {
            return;
        }

        lineIndex++;

        if (lineIndex < lines.Length)
        {
            lineText.text = lines[lineIndex];
            return;
        }

        // Closed before the callback runs, so the callback may open the next dialogue.
        lines = null;
        panel.SetActive(false);
        System.Action completed = onComplete;
        onComplete = null;
        completed?.Invoke();
    }
}
