// Stand-in for Unity: the player's frame loop, coroutines and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public float ResumeTime;
        }

        public static readonly List<Action> Scenes = new List<Action>();

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static int s_PendingScene = -1;
        static readonly List<Routine> s_Routines = new List<Routine>();

        public static void Load(int index)
        {
            s_PendingScene = -1;
            // Objects are only flagged destroyed, and no OnDisable or OnDestroy is called, unlike
            // Unity.
            foreach (var go in s_Objects.Where(go => !IsKept(go)).ToArray()) {
                go.m_Destroyed = true;
                foreach (var component in go.m_Components) {
                    component.m_Destroyed = true;
                    s_Behaviours.Remove(component as MonoBehaviour);
                }
                s_Objects.Remove(go);
            }
            Scenes[index]();
            Pass("Awake", b => Once(ref b.m_Awoken));
        }

        public static void Frame()
        {
            Pass("Awake", b => Once(ref b.m_Awoken));
            Pass("Start", b => Once(ref b.m_Started));
            Pass("FixedUpdate", b => b.m_Started);
            Pass("Update", b => b.m_Started);
            foreach (var routine in s_Routines.ToArray()) {
                // Disabling the owner ends its coroutines here, unlike Unity, where only
                // deactivating the GameObject or destroying the behaviour stops them.
                if (!IsRunning(routine.Owner))
                    s_Routines.Remove(routine);
                else if (Time.time + 0.001f >= routine.ResumeTime && !Step(routine))
                    s_Routines.Remove(routine);
            }
            Time.s_Frames++;
            if (s_PendingScene >= 0)
                Load(s_PendingScene);
        }

        internal static void Call(MonoBehaviour behaviour, string method)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            behaviour.GetType().GetMethod(method, flags, null, Type.EmptyTypes, null)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { Owner = owner, Body = body };
            if (Step(routine))
                s_Routines.Add(routine);
        }

        static bool Step(Routine routine)
        {
            if (!routine.Body.MoveNext())
                return false;
            var wait = routine.Body.Current as WaitForSeconds;
            routine.ResumeTime = Time.time + (wait == null ? Time.deltaTime : Math.Max(wait.m_Seconds, Time.deltaTime));
            return true;
        }

        static void Pass(string method, Func<MonoBehaviour, bool> take)
        {
            foreach (var behaviour in s_Behaviours.ToArray())
                if (IsRunning(behaviour) && take(behaviour))
                    Call(behaviour, method);
        }

        static bool IsRunning(MonoBehaviour behaviour)
        {
            return behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        static bool Once(ref bool done)
        {
            if (done)
                return false;
            return done = true;
        }

        static bool IsKept(GameObject go)
        {
            return go.m_Kept || go.transform.parent != null && IsKept(go.transform.parent.gameObject);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            Player.s_PendingScene = sceneBuildIndex;
        }
    }
}
