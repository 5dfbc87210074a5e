using UnityEngine;

public class MonsterItem : MonoBehaviour
{
    public UITexture _textureUp;
    public UILabel _animalName;
    [System.NonSerialized]
    public int _index; // インデックス
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
    }

    void OnBtn()
    {
        // A negative index means an empty slot, which opens no detail window.
        if(_index >= 0)
        {
            // 選択中の動物の詳細表示
            TopUIManager.instance.OpenMonsterDetailWindow(_index, _textureUp);
        }
    }

    void OnDestroy()
    {
        
    }

}
