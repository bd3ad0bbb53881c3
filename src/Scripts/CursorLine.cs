/*
 * Blinks a RawImage by switching its alpha between 0 and 1 every blinkSpeed seconds. A single
 * Blink coroutine does the work: Start launches it, StartBlinking restarts it and StopBlinking
 * halts it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class CursorLine : MonoBehaviour {
    RawImage image;
    public float blinkSpeed = 0.5f;
	// Use this for initialization
	void Start () {
        image = this.GetComponent<RawImage>();

        StartBlinking();
	}
	
	// Update is called once per frame
	void Update () {
        
	}


    IEnumerator Blink()
    {
        while (true)
        {

            // Alpha is matched as text, so only an alpha of exactly 0 or 1 toggles. Any other
            // alpha, such as 0.5, falls to default and waits a frame without changing.
            switch (image.color.a.ToString())
            {
                case "0":
                    image.color = new Color(image.color.r, image.color.g, image.color.b, 1);
                    yield return new WaitForSeconds(blinkSpeed);
                    break;
                case "1":

                    image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
                    yield return new WaitForSeconds(blinkSpeed);
                    break;
                default:
                    yield return null;
                    break;
            }
        }
    }

    public void StartBlinking()
    {
        // Stopping first keeps only one Blink loop running.
        StopAllCoroutines();
        StartCoroutine("Blink");
    }

    public void StopBlinking()
    {
        // Alpha stays at whatever value the last toggle set.
        StopAllCoroutines();
    }
}
