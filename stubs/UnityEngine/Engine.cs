// Stand-in for the Unity engine (see README.md): the frame loop, time, input, sprites and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // The host calls Step once a frame.
    public static class EngineLoop
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(GameObject target, double time)> pendingDestroys = new List<(GameObject, double)>();
        internal static int frame;

        // Components of type T on active objects, in scene order.
        internal static List<T> Live<T>() => scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToList();

        public static void Step(float deltaTime)
        {
            frame++;
            Time.now += deltaTime;
            Time.deltaTime = deltaTime;

            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>().Where(b => b.enabled && !b.started))
            {
                behaviour.started = true;

                if (Send(behaviour, "Start") is IEnumerator routine)
                {
                    behaviour.StartCoroutine(routine);
                }
            }

            // FixedUpdate runs exactly once per Step with the frame's deltaTime, unlike Unity,
            // which runs it on a fixed timestep zero or more times per frame.
            SendToStarted("FixedUpdate");
            Physics2D.Simulate(deltaTime);
            SendToStarted("Update");

            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutines.Contains(coroutine) && coroutine.frame < frame && Time.now >= coroutine.resumeAt && !coroutine.MoveNext())
                {
                    coroutines.Remove(coroutine);
                }
            }

            foreach ((GameObject target, double time) pending in pendingDestroys.Where(p => p.time <= Time.now).ToList())
            {
                pendingDestroys.Remove(pending);
                List<GameObject> doomed = pending.target.Subtree().ToList();
                // Switching off sends OnDisable, but no OnDestroy is ever sent, unlike Unity,
                // which sends OnDestroy to a destroyed script that was once active.
                pending.target.SetActive(false);
                doomed.ForEach(g => g.destroyed = true);
                doomed.SelectMany(g => g.components).ToList().ForEach(c => c.destroyed = true);
                scene.RemoveAll(doomed.Contains);
            }

            Input.Release();
        }

        public static void Reset()
        {
            scene.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            Physics2D.Reset();
            Input.Release();
            Input.axes.Clear();
            Time.now = 0d;
            Time.deltaTime = 0f;
            frame = 0;
        }

        private static void SendToStarted(string message)
        {
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>().Where(b => b.started))
            {
                // An earlier script this frame may have switched this one's object off.
                if (behaviour.IsLive)
                {
                    Send(behaviour, message);
                }
            }
        }

        internal static object Send(MonoBehaviour target, string message, params object[] arguments)
        {
            MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : arguments, null);
        }
    }

    public static class Time
    {
        // Kept in double so that many small steps add up to whole seconds.
        internal static double now;

        public static float time => (float)now;

        public static float deltaTime { get; internal set; }
    }

    // A pressed button is down for the next frame only.
    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<string> pressed = new HashSet<string>();

        /// <summary>
        /// An axis never set reads 0 and an unknown button reads false here, unlike Unity, which
        /// throws for an axis or button not set up in its input settings.
        /// </summary>
        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;

        public static bool GetButtonDown(string buttonName) => pressed.Contains(buttonName);

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static void PressButton(string buttonName) => pressed.Add(buttonName);

        internal static void Release() => pressed.Clear();
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public bool flipY;
    }

    // With no inspector, only RequireComponent does anything: AddComponent follows it.
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public sealed class MinAttribute : Attribute
    {
        public MinAttribute(float min) { }
    }

    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type requiredComponent;

        public RequireComponent(Type requiredComponent)
        {
            this.requiredComponent = requiredComponent;
        }
    }
}
