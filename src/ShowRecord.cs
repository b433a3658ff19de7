using UnityEngine;
using UnityEngine.UI;

public class ShowRecord : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        int level = GameManager.Instance.level;
        string record = GameManager.Instance.records[level - 1];
        // An empty record means the level has not been cleared yet, so a placeholder is shown.
        // level must be at least 1 to index records.
        if(record == "")
        {
            gameObject.GetComponent<Text>().text = "??:??:??:??";
        }
        else
        {
            gameObject.GetComponent<Text>().text = record;
        }
        

    }
}
