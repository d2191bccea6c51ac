/*
 * Runs the menu scene: it shows the stored score, shows a loading panel while the Main scene
 * loads, and opens the Credit scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class MenuManager : MonoBehaviour{
    public GameObject ScoreText;
    GameObject LoadingPanel;

    void Start()
    {
        Load();
        // GameObject.Find only returns active objects, so the panel is found before it is hidden.
        LoadingPanel = GameObject.Find("LoadingPanel");
        LoadingPanel.SetActive(false);
    }

    public void Load()
    {
        if (!PlayerPrefs.HasKey("score"))
        {
            PlayerPrefs.SetInt("score", 0);
            PlayerPrefs.Save();
        }
        ScoreText.GetComponent<TextMeshProUGUI>().text = "" + PlayerPrefs.GetInt("score");
    }

    public void StartGame()
    {
        LoadingPanel.SetActive(true);
        SceneManager.LoadScene("Main");
    }

    public void CreditsButtonClicked()
    {
        SceneManager.LoadScene("Credit");
    }
}
