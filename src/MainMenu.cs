/*
 * Handles the main menu actions. Both start buttons set the difficulty before the scene transition
 * begins, so the chosen level already sees it; the other buttons quit or open the options screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public GameObject HardButton;
    public GameObject OptionsScreen;

    public Toggle Stage1;
    public Toggle Stage2;
    public Toggle Forest;

    private string GetStage()
    {
        // Stage2 is checked before Forest, so it wins when both are on; when neither is on, the
        // starting area loads.
        if (Stage2.isOn)
        {
            return "SlideStart";
        }

        if (Forest.isOn)
        {
            return "Exploraforest";
        }

        return "StartingArea";
    }

    void Start()
    {

    }

    public void StartGame()
    {
        Difficulty.Value = (int)DifficultyLevel.Easy;

        SceneTransitionManager.Instance.StartTransition(GetStage(), "1");
    }

    public void HardMode()
    {
        Difficulty.Value = (int)DifficultyLevel.Hard;

        SceneTransitionManager.Instance.StartTransition(GetStage(), "1");
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void Options()
    {
        OptionsScreen.SetActive(true);
    }
}
