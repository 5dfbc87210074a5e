using UnityEngine;

public class M_Script : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        // Adds the menu UI prefab under this object at Awake, before any Start runs.
        NGUITools.AddChild(this.gameObject, (GameObject)Resources.Load("Prefab/MenuUIRoot"));
    }
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
