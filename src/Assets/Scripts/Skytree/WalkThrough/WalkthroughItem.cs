using UnityEngine;
using UnityEngine.UI;

public class WalkthroughItem : MonoBehaviour {
	public Color backgroundColor;
	public Text title;

	// Use this for initialization
	void Start () {
		title.color = backgroundColor;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
