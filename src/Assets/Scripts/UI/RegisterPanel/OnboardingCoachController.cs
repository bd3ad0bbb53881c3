/*
 * Coach profile widget with two tabs, opening on specialties. Each button click shows its own
 * panel and hides the other. The clicked button is marked selected by setting its image alpha to
 * 1, and the other button's alpha goes to 0.
 */
using System;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class OnboardingCoachController: MonoBehaviour
{
    public String coachId;
    public GameObject specialtiesPanel;
    public GameObject biographyPanel;
    public Button specialtiesButton;
    public Button biographyButton;
    // Use this for initialization
    void Start()
    {
        specialtiesPanel.gameObject.SetActive(true);
        biographyPanel.gameObject.SetActive(false);

        // Selected
        Color c = specialtiesButton.image.color;
        c.a = 1f;
        specialtiesButton.image.color = c;

        c = biographyButton.image.color;
        c.a = 0f;
        biographyButton.image.color = c;

        // Both lambdas capture and reuse the local c. Each reads the button's current color into c
        // before changing the alpha, so no stale value carries over.
        specialtiesButton.onClick.AddListener(() =>{
            specialtiesPanel.gameObject.SetActive(true);
            biographyPanel.gameObject.SetActive(false);

            c = specialtiesButton.image.color;
            c.a = 1f;
            specialtiesButton.image.color = c;

            c = biographyButton.image.color;
            c.a = 0f;
            biographyButton.image.color = c;
        });

        biographyButton.onClick.AddListener(() =>{
            specialtiesPanel.gameObject.SetActive(false);
            biographyPanel.gameObject.SetActive(true);

            c = specialtiesButton.image.color;
            c.a = 0f;
            specialtiesButton.image.color = c;

            c = biographyButton.image.color;
            c.a = 1f;
            biographyButton.image.color = c;
        });
    }
}
