// Stand-in of NGUI (add-on): EventDelegate, a method named on a target that Execute calls by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate {
    public MonoBehaviour target;
    public string methodName;
    // The arguments the inspector would give a method that takes some.
    public object[] parameters;

    public EventDelegate() { }
    public EventDelegate(MonoBehaviour target, string methodName) {
        this.target = target;
        this.methodName = methodName;
    }

    MethodInfo Method() {
        for (Type t = target.GetType(); t != null; t = t.BaseType) {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == methodName && m.GetParameters().Length == (parameters == null ? 0 : parameters.Length)) return m;
        }
        return null;
    }

    public bool Execute() {
        if (target == null || string.IsNullOrEmpty(methodName)) return false;
        MethodInfo m = Method();
        if (m == null) {
            Debug.LogError("Could not find method '" + methodName + "' on " + target.GetType());
            return false;
        }
        m.Invoke(target, parameters);
        return true;
    }

    /// <summary>
    /// There is no oneShot flag here, so unlike NGUI no delegate is ever removed from the list
    /// after it runs.
    /// </summary>
    public static void Execute(List<EventDelegate> list) {
        if (list == null) return;
        for (int i = 0; i < list.Count; i++) {
            EventDelegate del = list[i];
            if (del != null) del.Execute();
        }
    }

    public override bool Equals(object obj) {
        EventDelegate del = obj as EventDelegate;
        return del != null && target == del.target && methodName == del.methodName;
    }

    public override int GetHashCode() {
        return (target == null ? 0 : target.GetHashCode()) ^ (methodName == null ? 0 : methodName.GetHashCode());
    }
}
