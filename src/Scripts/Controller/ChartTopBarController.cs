/*
 * Drives the top bar of the chart scene. Three navigation entries are recoloured when one is
 * selected, and the chart title follows the choice. Start hides the nav buttons and shows the
 * points data panels. Two helpers load the home scene or unload a named scene.
 */
using TaldeDor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChartTopBarController : MonoBehaviour
{

    public SimpleGraphController sgc;

    public GameObject navButtons;

    public GameObject HPointsData;

    public GameObject HPointsDataDots;

    public ColorTinter[] iconsColor;
    public ColorTinter[] textsColor;
    public ColorTinter[] botBarColor;
    public ColorsUsed[] colors;

    public LocalizeText chartTitle;

    private void Start()
    {
        navButtons.SetActive(false);
        HPointsData.SetActive(true);
        HPointsDataDots.SetActive(true);
    }

    private void Update()
    {
    }

    public void onNavBtnClicked(int index)
    {
        // Every entry is reset to gray with a white bar, then the chosen one takes colors[index].
        // The arrays need at least three elements, and an index outside 0–2 throws.
        for (int i = 0; i < 3; i++)
        {
            iconsColor[i].changeColor(ColorsUsed.disabledGray);
            textsColor[i].changeColor(ColorsUsed.disabledGray);
            botBarColor[i].changeColor(ColorsUsed.white);
        }

        iconsColor[index].changeColor(colors[index]);
        textsColor[index].changeColor(colors[index]);
        botBarColor[index].changeColor(colors[index]);
        // Changing the LocalizeText key switches the title to FOOD_DIARY, steps or WEIGHT for
        // indices 0, 1 and 2.
        if (index == 0) { 
            chartTitle.key = "FOOD_DIARY";
        }
        else if (index == 1)
        {
            chartTitle.key = "steps";
        }
        else if (index == 2)
        {
            chartTitle.key = "WEIGHT";
        }
    }

    public void GoToHome()
    {
        // The default load mode is Single, so the loaded scenes are replaced.
        SceneManager.LoadSceneAsync("HomeScene");
    }

    public void UnloadScene(string sceneName)
    {
        SceneManager.UnloadSceneAsync(sceneName);
    }
}
