/*
 * Activates tutorial steps in order; earlier steps stay active, and calling past the last step
 * throws an index error.
 */
using UnityEngine;

public class GameTutorial : MonoBehaviour
{
    public GameObject[] tutorialPoints;
    int tutorialIndex;

    private void Start()
    {
        tutorialPoints[tutorialIndex].SetActive(true);
    }

    public void LoadTutorialPoint() {
        tutorialIndex++;
        tutorialPoints[tutorialIndex].SetActive(true);
    }

}
