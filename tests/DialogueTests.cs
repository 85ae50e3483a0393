/*
 * Drives the panel made by Scene.DialogueUI through whole frames along two paths. A starter with
 * two lines leaves the panel hidden after one step, shows the first line after the second, and
 * each Submit moves to the next line or hides the panel after the last. A trigger must ignore an
 * enemy, wait while another dialogue is open, then play once, switch the listed objects and turn
 * its own object off.
 */
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;
using static Scene;

public class DialogueTests : SceneTest
{
    private GameObject panel;
    private Text text;
    private DialogueUI dialogueUI;

    [SetUp]
    public void MakeDialogueUI()
    {
        panel = new GameObject("Panel");
        dialogueUI = Scene.DialogueUI(panel);
        text = panel.GetComponent<Text>();
    }

    /// <summary>
    /// The press is read during the step that follows, so the asserts right after Submit already
    /// see its effect.
    /// </summary>
    private static void Submit()
    {
        Input.PressButton("Submit");
        EngineLoop.Step(1f / 60f);
    }

    [Test]
    public void StarterShowsFirstLineAFrameAfterStartAndSubmitPagesToTheEnd()
    {
        Make<StoryDialogueStarter>(-50f, 0f, setup: s => SetSerialized(s, "lines", new[] { "One", "Two" }));

        EngineLoop.Step(1f / 60f);
        Assert.That(panel.activeSelf, Is.False);
        EngineLoop.Step(1f / 60f);
        Assert.That(panel.activeSelf, Is.True);
        Assert.That(text.text, Is.EqualTo("One"));

        Submit();
        Assert.That(text.text, Is.EqualTo("Two"));
        Submit();
        Assert.That(panel.activeSelf, Is.False);
    }

    [Test]
    public void TriggerIgnoresFoesWaitsForOpenDialogueThenPlaysOnceAndTogglesObjects()
    {
        GameObject shown = new GameObject("Shown");
        shown.SetActive(false);
        GameObject hidden = new GameObject("Hidden");
        StoryDialogueTrigger trigger = Make<StoryDialogueTrigger>(0f, 0f, setup: t =>
        {
            SetSerialized(t, "lines", new[] { "Story" });
            // The null entries in both lists check that a missing object is passed over.
            SetSerialized(t, "enableAfterDialogue", new[] { null, shown });
            SetSerialized(t, "disableAfterDialogue", new[] { hidden, null });
        });
        Make<EnemyController>(0.5f, 0f);

        Run(0.1f);
        Assert.That(panel.activeSelf, Is.False);

        dialogueUI.ShowDialogue(new[] { "Busy" }, null, null);
        Make<PlayerController>(0f, 0.5f);
        Run(0.1f);
        Assert.That(text.text, Is.EqualTo("Busy"));

        Submit();
        // This extra step comes after the busy dialogue closes and before the trigger's line is on
        // the panel.
        EngineLoop.Step(1f / 60f);
        Assert.That(text.text, Is.EqualTo("Story"));
        Submit();

        Assert.That(panel.activeSelf, Is.False);
        Assert.That(shown.activeSelf, Is.True);
        Assert.That(hidden.activeSelf, Is.False);
        Assert.That(trigger.gameObject.activeSelf, Is.False);

        // Switched back on with the player still inside, it does not play again.
        trigger.gameObject.SetActive(true);
        Run(0.1f);
        Assert.That(panel.activeSelf, Is.False);
    }
}
