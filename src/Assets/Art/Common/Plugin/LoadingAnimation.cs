/*
 * Spins a UI image 180 degrees per second while its fill grows and shrinks, reversing the fill
 * direction at each end.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public class LoadingAnimation : MonoBehaviour {
    private static Vector3 ZAxis = new Vector3(0,0,1);
    UnityEngine.UI.Image image;
    int fillAmountSign = 1;

    // Start is called before the first frame update
    void OnEnable() {
        image = GetComponent<UnityEngine.UI.Image>();
        image.fillClockwise = true;
        image.fillAmount = 0;
        fillAmountSign = 1;
        transform.rotation = Quaternion.identity;
    }

    // Update is called once per frame
    void Update() {
        transform.Rotate(ZAxis, -180 * Time.deltaTime);
        image.fillAmount += (float)(fillAmountSign) * Time.deltaTime;
        // Each fill sweep takes about one second, and reaching either bound flips the fill
        // direction.
        if(image.fillAmount <= 0f || image.fillAmount >= 1f)
        {
            fillAmountSign *= -1;
            image.fillClockwise = !image.fillClockwise;
        }
    }
}
