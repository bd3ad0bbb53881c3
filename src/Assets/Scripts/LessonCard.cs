/*
 * Holds an enableNextPage flag that OnEnable passes back through resetEnableNextPage each time the
 * object is enabled.
 */
using UnityEngine;

public class LessonCard : MonoBehaviour {


    private bool enableNextPage;


    public void resetEnableNextPage(bool enable)
    {
        enableNextPage = enable;
    }

    void OnEnable()
    {
        resetEnableNextPage(enableNextPage);
    }
}
