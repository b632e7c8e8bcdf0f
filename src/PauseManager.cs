/*
 * Escape pauses the game by setting Time.timeScale to 0 and showing the root panel. While paused,
 * Space resumes, and Escape resumes time and then loads the Menu scene.
 */
using UnityEngine;

public class PauseManager : MonoBehaviour
{
    public bool isPaused;
    public GameObject root;

    public void Hide()
    {
        root.SetActive(false);
    }

    public void Show()
    {
        root.SetActive(true);
    }

    /// <summary>
    /// Update still runs at timeScale 0, so keys are polled while paused. The else keeps the Escape
    /// press that pauses from also leaving in the same frame.
    /// </summary>
    private void Update()
    {
        if (!isPaused)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                isPaused = true;
                Time.timeScale = 0;
                Show();
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                isPaused = false;
                Time.timeScale = 1;
                Hide();
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // timeScale is global and persists across scene loads, so it is restored before
                // leaving.
                isPaused = false;
                Time.timeScale = 1;
                UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
            }
        }
    }
}
