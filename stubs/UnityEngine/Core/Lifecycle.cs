// Part of the engine stand-in: calls the scripts' message methods (Awake, OnEnable, Start...) by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            MethodInfo found;
            if (methods.TryGetValue((type, name), out found))
                return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(Flags | BindingFlags.DeclaredOnly).Where(m => m.Name == name && m.GetParameters().Length <= 1)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            methods[(type, name)] = found;
            return found;
        }

        internal static bool Has(object target, string name)
        {
            return Find(target.GetType(), name) != null;
        }

        internal static object Call(object target, string name, object argument)
        {
            var method = Find(target.GetType(), name);
            if (method == null)
                return null;
            try
            {
                var parameters = method.GetParameters();
                return method.Invoke(target, parameters.Length == 0 ? null : new[] { argument ?? DefaultOf(parameters[0].ParameterType) });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static object DefaultOf(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        internal static string IteratorMethodName(IEnumerator routine)
        {
            var typeName = routine.GetType().Name;
            int open = typeName.IndexOf('<'), close = typeName.IndexOf('>');
            return open >= 0 && close > open ? typeName.Substring(open + 1, close - open - 1) : typeName;
        }

        internal static void Added(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour == null)
                return;
            // Awake runs here even on an inactive GameObject, unlike Unity, which defers Awake
            // until the GameObject becomes active.
            Awake(behaviour);
            Enable(behaviour);
        }

        static void Awake(MonoBehaviour behaviour)
        {
            if (behaviour.awoken || behaviour.destroyed)
                return;
            behaviour.awoken = true;
            Call(behaviour, "Awake", null);
        }

        static void Enable(MonoBehaviour behaviour)
        {
            if (behaviour.enableCalled || !behaviour.enabled || behaviour.destroyed || !behaviour.gameObject.activeInHierarchy)
                return;
            behaviour.enableCalled = true;
            Call(behaviour, "OnEnable", null);
        }

        internal static void Disable(MonoBehaviour behaviour)
        {
            if (!behaviour.enableCalled)
                return;
            behaviour.enableCalled = false;
            Call(behaviour, "OnDisable", null);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            var mono = behaviour as MonoBehaviour;
            if (mono == null && !behaviour.enabled)
                Call(behaviour, "OnDisable", null);
            if (mono == null || !mono.awoken)
                return;
            if (mono.enabled)
                Enable(mono);
            else
                Disable(mono);
        }

        internal static void HierarchyActivationChanged(GameObject go, bool active)
        {
            var behaviours = Collect(go);
            if (active)
            {
                foreach (var b in behaviours)
                {
                    if (!b.gameObject.activeInHierarchy)
                        continue;
                    Awake(b);
                    Enable(b);
                }
            }
            else
            {
                foreach (var b in behaviours)
                {
                    Disable(b);
                    b.StopAllCoroutines();
                }
            }
        }

        static List<MonoBehaviour> Collect(GameObject go)
        {
            var found = new List<MonoBehaviour>();
            found.AddRange(go.components.OfType<MonoBehaviour>());
            foreach (var child in go.transform.children.ToArray())
                found.AddRange(Collect(child.gameObject));
            return found;
        }
    }
}
