using UnityEngine;

/// <summary>Helpers for the scene and prefab tables: objects as a scene or prefab held them.</summary>
public static class Build
{
	/// <summary>A child object under parent carrying T.</summary>
	public static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	/// <summary>n children named prefix0.., each carrying T.</summary>
	public static T[] Children<T>(GameObject parent, string prefix, int n) where T : Component
	{
		T[] list = new T[n];
		for (int i = 0; i < n; i++) list[i] = Child<T>(parent, prefix + i);
		return list;
	}

	/// <summary>n empty children named prefix0...</summary>
	public static GameObject[] Objects(GameObject parent, string prefix, int n)
	{
		GameObject[] list = new GameObject[n];
		for (int i = 0; i < n; i++)
		{
			list[i] = new GameObject(prefix + i);
			list[i].transform.parent = parent.transform;
		}
		return list;
	}
}
