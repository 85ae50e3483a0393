using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Empties the scene before each test; frames run at 60 a second.
/// </summary>
public abstract class SceneTest
{
    [SetUp]
    public void EmptyScene() => EngineLoop.Reset();

    protected static void Run(float seconds)
    {
        for (int i = 0; i < Mathf.RoundToInt(seconds * 60f); i++)
        {
            EngineLoop.Step(1f / 60f);
        }
    }

    protected static T[] Live<T>() => EngineLoop.Live<T>().ToArray();
}
