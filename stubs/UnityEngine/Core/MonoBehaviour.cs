// Stand-in for UnityEngine.MonoBehaviour (coroutines) and the reflection that delivers Unity's messages (Awake, Update...).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> _coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            _coroutines.Add(coroutine);
            EngineLoop.AddCoroutine(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine._owner == this)
            {
                routine.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in _coroutines.ToList())
            {
                coroutine.Stop();
            }
        }
    }

    // Finds and calls the message methods a MonoBehaviour declares (any access level, inherited ones included).
    internal static class Messages
    {
        private static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> _cache = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int parameterCount)
        {
            return _cache.GetOrAdd((type, name, parameterCount), key =>
            {
                for (Type t = key.Item1; t != null && t != typeof(MonoBehaviour) && typeof(MonoBehaviour).IsAssignableFrom(t); t = t.BaseType)
                {
                    MethodInfo method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == key.Item2 && m.GetParameters().Length == key.Item3 && !m.IsGenericMethodDefinition);
                    if (method != null)
                    {
                        return method;
                    }
                }
                return null;
            });
        }

        internal static void Call(Behaviour target, string name)
        {
            MethodInfo method = Find(target.GetType(), name, 0);
            if (method != null)
            {
                object result = Invoke(target, method, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb && name == "Start")
                {
                    mb.StartCoroutine(routine);
                }
            }
        }

        internal static void Call(Behaviour target, string name, bool argument)
        {
            MethodInfo method = Find(target.GetType(), name, 1);
            if (method != null && method.GetParameters()[0].ParameterType == typeof(bool))
            {
                Invoke(target, method, new object[] { argument });
            }
        }

        // Awake/OnEnable of a ScriptableObject.
        internal static void CallPlain(Object target, string name)
        {
            for (Type t = target.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    Invoke(target, method, null);
                    return;
                }
            }
        }

        internal static object Invoke(Object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
        }
    }
}
