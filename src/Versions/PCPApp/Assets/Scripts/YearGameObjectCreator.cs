/*
 * Fills container at Awake with one labelled copy of template per year, from minValue up to the
 * current year inclusive; e.g. minValue 2020 in 2024 gives five entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class YearGameObjectCreator : MonoBehaviour {

    public GameObject template;
    public RectTransform container;
    public int minValue = 1900;

    void Awake()
    {
        int year = minValue;

        while (year <= System.DateTime.Now.Year)
        {
            GameObject g = Instantiate (template);
            g.transform.SetParent (container, false);
            g.GetComponentInChildren<Text> ().text = year.ToString ();
            g.gameObject.SetActive (true);
            year++;
        }
    }

	// Update is called once per frame
	void Update () {
	
	}
}
