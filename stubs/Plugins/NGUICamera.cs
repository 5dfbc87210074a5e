// Stand-in for NGUI 2.x UICamera (the game's copy, with LockInput/UnlockInput): the start hands touches and taps to it.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// NGUI sends OnPress/OnDrag/OnClick to the object under the finger. There is no raycast here:
/// the start names the object (Press, Drag, Release) or the handler (Click). While the input is
/// locked, new presses and clicks are refused.
/// </summary>
public class UICamera : MonoBehaviour
{
	public static bool inputLocked = false;
	public static GameObject hoveredObject;		// the object under the finger

	static GameObject mPressed;					// the object the finger went down on
	static Vector3 mLastPos;

	public static void LockInput() { inputLocked = true; }
	public static void UnlockInput() { inputLocked = false; }

	/// <summary>The finger goes down on target: OnPress(true). False while the input is locked.</summary>
	public static bool Press(GameObject target, Vector3 position)
	{
		if (inputLocked)
		{
			Engine.Print("[UICamera] input is locked: press ignored");
			return false;
		}
		Engine.Touch(position, TouchPhase.Began);
		mLastPos = position;
		mPressed = target;
		hoveredObject = target;
		if (target != null) target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		return true;
	}

	/// <summary>The finger moves over `over`: OnDrag(delta) goes to the pressed object.</summary>
	public static void Drag(GameObject over, Vector3 position)
	{
		Vector2 delta = position - mLastPos;
		mLastPos = position;
		hoveredObject = over;
		Engine.Touch(position, TouchPhase.Moved);
		if (mPressed != null) mPressed.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>The finger lifts: OnPress(false) to the pressed object, and OnClick when it is
	/// still over that object.</summary>
	public static void Release()
	{
		Engine.Touch(mLastPos, TouchPhase.Ended);
		GameObject pressed = mPressed;
		mPressed = null;
		if (pressed == null) return;
		pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		if (hoveredObject == pressed) pressed.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>A button press: calls method on that component (a coroutine is started).
	/// False while the input is locked or when the method is missing.</summary>
	public static bool Click(Component target, string method)
	{
		if (target == null) return false;
		if (inputLocked)
		{
			Engine.Print("[UICamera] input is locked: " + target.GetType().Name + "." + method + " ignored");
			return false;
		}
		MethodInfo m = null;
		for (Type t = target.GetType(); t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (c.Name == method && c.GetParameters().Length <= 1 && !c.IsGenericMethod) { m = c; break; }
		if (m == null)
		{
			Engine.Print("[UICamera] " + target.GetType().Name + " has no " + method);
			return false;
		}
		try
		{
			// A handler with a parameter gets the object clicked, as NGUI's button messages send it.
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				args = new object[] { pt.IsInstanceOfType(target.gameObject) ? target.gameObject : pt.IsValueType ? Activator.CreateInstance(pt) : null };
			}
			object ret = m.Invoke(target, args);
			if (ret is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
		}
		catch (Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Engine.Print("[exception] " + target.GetType().Name + "." + method + ": " + e.GetType().Name + ": " + e.Message);
		}
		return true;
	}
}
