// Stand-in of the Unity engine's player loop: the scene's root objects and the one entry that the host
// (the start, the tests) calls to run a frame, which calls the messages the engine sends by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<GameObject> roots = new List<GameObject>();

        /// <summary>
        /// Runs one frame: Start once for each behaviour new to the loop, OnMouseOver on the object
        /// under the pointer, then Update.
        /// </summary>
        public static void RunFrame(float deltaTime, bool mouseDown, bool mouseUp, GameObject pointerOver)
        {
            Time.deltaTime = deltaTime;
            Input.mouseDown = mouseDown;
            Input.mouseUp = mouseUp;
            List<Behaviour> behaviours = active().SelectMany(o => o.components.OfType<Behaviour>()).ToList();
            foreach (Behaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                send(behaviour, "Start");
            }
            if (pointerOver != null && pointerOver.activeInHierarchy)
            {
                foreach (Behaviour behaviour in pointerOver.components.OfType<Behaviour>().ToList())
                {
                    send(behaviour, "OnMouseOver");
                }
            }
            foreach (Behaviour behaviour in behaviours)
            {
                if (behaviour.gameObject.activeInHierarchy)
                {
                    send(behaviour, "Update");
                }
            }
        }

        internal static IEnumerable<GameObject> active()
        {
            return roots.ToList().SelectMany(activeTree);
        }

        private static IEnumerable<GameObject> activeTree(GameObject gameObject)
        {
            if (!gameObject.activeSelf)
            {
                return Enumerable.Empty<GameObject>();
            }
            return new[] { gameObject }.Concat(gameObject.transform.children.ToList().SelectMany(c => activeTree(c.gameObject)));
        }

        internal static void enable(GameObject gameObject)
        {
            foreach (Behaviour behaviour in gameObject.components.OfType<Behaviour>().ToList())
            {
                send(behaviour, "OnEnable");
            }
            foreach (Transform child in gameObject.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    enable(child.gameObject);
                }
            }
        }

        /// <summary>
        /// Calls the named message if the behaviour declares it; an exception is logged, as Unity logs it,
        /// and the loop goes on.
        /// </summary>
        private static void send(Behaviour behaviour, string message)
        {
            if (!behaviour.enabled)
            {
                return;
            }
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public static class Debug
    {
        public static void LogException(Exception exception)
        {
            Console.WriteLine(exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
        }
    }
}
