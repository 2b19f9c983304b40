// Stand-in for NGUI's EventDelegate: a callback, or a call by method name on a script with parameters; and the list helpers Add/Set/Remove/Execute.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	// One argument of a by-name call: its value if one was set, else obj.
	public class Parameter
	{
		public UnityEngine.Object obj;
		public Type expectedType = typeof(void);
		object m_Value;
		bool m_HasValue;

		public object value
		{
			get { return m_HasValue ? m_Value : obj != null ? obj : null; }
			set { m_Value = value; m_HasValue = true; }
		}
	}

	MonoBehaviour m_Target;
	string m_MethodName;
	Callback m_Callback;
	Parameter[] m_Parameters;

	public EventDelegate(Callback call)
	{
		m_Callback = call;
		m_Target = call?.Target as MonoBehaviour;
		m_MethodName = call?.Method.Name;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		m_Target = target;
		m_MethodName = methodName;
	}

	// The arguments of a by-name call, one per parameter of the method.
	public Parameter[] parameters
	{
		get
		{
			if (m_Parameters == null)
			{
				ParameterInfo[] info = m_Callback == null ? FindMethod()?.GetParameters() : null;
				m_Parameters = info == null ? new Parameter[0] : info.Select(p => new Parameter { expectedType = p.ParameterType }).ToArray();
			}
			return m_Parameters;
		}
	}

	// False once the target script is destroyed.
	public bool isValid
	{
		get
		{
			if (m_Callback != null) return !(m_Callback.Target is UnityEngine.Object o) || o != null;
			return m_Target != null && !string.IsNullOrEmpty(m_MethodName);
		}
	}

	MethodInfo FindMethod()
	{
		if (ReferenceEquals(m_Target, null) || string.IsNullOrEmpty(m_MethodName)) return null;
		for (Type t = m_Target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.Where(x => x.Name == m_MethodName).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			if (m != null) return m;
		}
		return null;
	}

	// Calls the delegate (a by-name call gets its parameters' values); false when the target is gone or has no such method.
	public bool Execute()
	{
		if (!isValid) return false;
		if (m_Callback != null)
		{
			m_Callback();
			return true;
		}
		MethodInfo m = FindMethod();
		if (m == null)
		{
			Debug.LogError("Could not find method '" + m_MethodName + "' on " + m_Target.GetType());
			return false;
		}
		ParameterInfo[] info = m.GetParameters();
		object[] args = info.Length == 0 ? null : new object[info.Length];
		for (int i = 0; i < info.Length; i++)
		{
			object v = i < parameters.Length && parameters[i] != null ? parameters[i].value : null;
			args[i] = v == null && info[i].ParameterType.IsValueType ? Activator.CreateInstance(info[i].ParameterType) : v;
		}
		try { m.Invoke(m_Target, args); }
		catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
		return true;
	}

	// Equal: the same callback, or the same target and method name.
	public override bool Equals(object obj)
	{
		if (obj is Callback cb) return m_Callback != null ? m_Callback.Equals(cb) : ReferenceEquals(cb.Target, m_Target) && cb.Method.Name == m_MethodName;
		if (!(obj is EventDelegate d)) return false;
		if (m_Callback != null && d.m_Callback != null) return m_Callback.Equals(d.m_Callback);
		return ReferenceEquals(m_Target, d.m_Target) && m_MethodName == d.m_MethodName;
	}

	public override int GetHashCode() { return m_MethodName != null ? m_MethodName.GetHashCode() : 0; }

	public override string ToString() { return (ReferenceEquals(m_Target, null) ? "" : m_Target.GetType() + "/") + m_MethodName; }

	// Runs every delegate of the list (one removed meanwhile is skipped); an error in one is logged and the rest still run.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null || !list.Any(x => ReferenceEquals(x, del))) continue;
			try { del.Execute(); }
			catch (Exception ex) { Debug.LogException(ex); }
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		var del = new EventDelegate(callback);
		Set(list, del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		list.Clear();
		list.Add(del);
	}

	// Adds unless an equal delegate is already in the list.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate found = list.FirstOrDefault(d => d != null && d.Equals(callback));
		if (found != null) return found;
		var del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (ev != null && !list.Any(d => d != null && d.Equals(ev))) list.Add(ev);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		return list.RemoveAll(d => d != null && d.Equals(callback)) > 0;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		return list.RemoveAll(d => d != null && d.Equals(ev)) > 0;
	}
}
