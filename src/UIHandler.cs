/*
 * Runs the in-game HUD: it scores objects as they are passed, spawns floating score popups, blacks
 * out health bars, and shows the death, pause and options panels. AddScore works out points from a
 * base value and a multiplier set by the object's horizontal distance from the player. It then
 * spawns a popup that two coroutines move and fade, and both coroutines read the shared
 * _currentTime field. Panels open and close by scaling through FadeInMenu. DeadScreen saves the
 * high score and shows an ad. RestartLevel undoes that and asks the GameHandler on the
 * "GameController" object to restart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class UIHandler : MonoBehaviour
{
    public Transform player;
    PlayerHandler playerHandler;
    public TextMeshProUGUI scoreText;
    public GameObject popupText;
    public Button leftButton;
    public Button rightButton;
    public Button exitButton;
    public Canvas worldSpaceCanvas;
    public int score;
    /// <summary>
    /// Shared by every popup's MoveFromTo and FadeOut. Each MoveFromTo call adds one frame's
    /// deltaTime, so the value builds up across popups rather than per popup.
    /// </summary>
    float _currentTime;
    /// <summary>
    /// Scales both the popup fade rate and the panel scaling rate in FadeInMenu.
    /// </summary>
    public float colorSpeed = 120;
    public float textSpeed = 120;
    public float globalSpeed = 0.1f;
    /// <summary>
    /// Counts AddScore calls made while the player is alive, and is shown on the death screen.
    /// </summary>
    int objectsPassed;
    public GameObject deadScreenGO;
    public TextMeshProUGUI finalScoreText;
    public TextMeshProUGUI objectsPassedText;
    public TextMeshProUGUI timeSpentPlayingText;
    public RectTransform menu;
    public RectTransform optionsMenu;
    public RectTransform healthPanel;
    private const string GameId = "YOUR_UNITY_ADS_GAME_ID";

    void Start()
    {
        playerHandler = player.GetComponent<PlayerHandler>();
        // Menus start shrunk to nothing so the first FadeInMenu grows them from zero.
        menu.localScale = Vector3.zero;
        optionsMenu.localScale = Vector3.zero;
        Advertisement.Initialize(GameId);
    }

    public void AddScore(GameObject go, int customScorePts = 0)
    {
        // Once the player is dead, passed objects neither score nor count.
        if (!PlayerHandler.alive) return;
        objectsPassed += 1;
        if (go.CompareTag("Star") || go.CompareTag("Crystal"))
        {
            EZCameraShake.CameraShaker.Instance.ShakeOnce(4f, 2f, .3f, 1f);
        }
        // A zero argument means the default of 5, so zero itself can never be awarded.
        int points = customScorePts == 0 ? 5 : customScorePts;
        // The cast truncates, so every 2 units of x distance step the value by one. For example,
        // an object 3 units from the player gives (int)1.5 + 1 = 2, which maps to a multiplier of
        // 4, so a default object scores 20. Anything within 2 units gets 5, and anything 4 or more
        // units away gets 1.
        int distanceMul = (int)Mathf.Abs((go.transform.position.x - player.transform.position.x) / 2) + 1;
        switch (distanceMul)
        {
            case 1:
                distanceMul = 5;
                break;
            case 2:
                distanceMul = 4;
                break;
            case 3:
                distanceMul = 1;
                break;
            case 4:
                distanceMul = 1;
                break;
            case 5:
                distanceMul = 1;
                break;
            default:
                distanceMul = 1;
                break;
        }
        score += points * distanceMul;
        scoreText.text = score.ToString();

        SpawnPopupText(points, distanceMul);
    }

    private void SpawnPopupText(int points, int distanceMul)
    {
        // Parented to the world-space canvas, with a random x between -1 and 1 set below.
        var popupTextTMP = Instantiate(popupText, Vector3.zero, Quaternion.identity, worldSpaceCanvas.transform);
        RectTransform popupRect = popupTextTMP.GetComponent<RectTransform>() == null ?
            popupTextTMP.AddComponent<RectTransform>()
            : popupTextTMP.GetComponent<RectTransform>();
        popupRect.localPosition = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, 0f);
        var popupTextText = popupTextTMP.GetComponentInChildren<TextMeshProUGUI>();
        float r = UnityEngine.Random.Range(0f, 1f);
        float g = UnityEngine.Random.Range(0f, 1f);
        float b = UnityEngine.Random.Range(0f, 1f);
        switch (distanceMul)
        {
            case 5:
                popupTextText.text = points.ToString() + "x" + "<b><size=120%>" + distanceMul + "</b>";
                break;
            case 4:
                popupTextText.text = points.ToString() + "x" + "<b><size=75%>" + distanceMul + "<b>";
                break;
            case 1:
                popupTextText.text = points.ToString() + "x<size=60%>" + distanceMul;
                break;
            default:
                popupTextText.text = points.ToString() + "x<size=60%>" + distanceMul;
                break;
        }
        popupTextText.color = new Color(r, g, b, 1f);
        // The end point sits one unit above the start in y, so the distance MoveFromTo divides by
        // is at least 1 and never zero.
        StartCoroutine(MoveFromTo(popupRect, new Vector3(player.position.x, 0f, 0f), new Vector3(popupRect.localPosition.x, 1f, 0f), Time.deltaTime * globalSpeed));
        StartCoroutine(FadeOut(popupTextText, Time.deltaTime * globalSpeed));
        // This removes the popup after 2 seconds even if the coroutines are still running, which
        // is why they null-check their targets.
        Destroy(popupTextTMP, 2f);
    }
    IEnumerator MoveFromTo(RectTransform tr, Vector3 a, Vector3 b, float speed)
    {
        // Once the shared time reaches 2 seconds, the next popup is destroyed at once and the
        // counter resets instead of animating.
        _currentTime += Time.deltaTime;
        if (_currentTime < 2f)
        {
            // t advances a fixed amount each physics step. With deltaTime 0.02, globalSpeed 0.1,
            // distance 1, textSpeed 120 and fixedDeltaTime 0.02, step is about 0.0048. That needs
            // about 209 steps, roughly 4 seconds, so the 2-second Destroy usually ends the move
            // first.
            float step = (speed / (a - b).magnitude) * textSpeed * Time.fixedDeltaTime;
            float t = 0f;
            while (t <= 1f && _currentTime < 2f)
            {
                t += step;
                if (tr != null && tr.gameObject != null)
                    tr.localPosition = Vector3.Lerp(a, b, t);
                yield return new WaitForFixedUpdate();
            }
            if (tr != null)
                tr.localPosition = b;
        }
        else
        {
            _currentTime = 0f;
            Destroy(tr.gameObject);
        }
    }
    IEnumerator FadeOut(TextMeshProUGUI txt, float speed)
    {
        if (_currentTime < 2f)
        {
            float step = speed * Time.fixedDeltaTime * colorSpeed;
            float t = 0f;
            while (t <= 1f && _currentTime < 2f)
            {
                t += step;
                if (txt != null)
                    txt.color = Color.Lerp(txt.color, Color.clear, t);
                yield return new WaitForFixedUpdate();
            }
            if (txt != null)
                txt.color = Color.clear;
        }
        else
        {
            _currentTime = 0f;
        }
    }
    /// <summary>
    /// Blacks out the highest-index bar of the first three children that is not already black. When
    /// all three are black, nothing changes. The panel needs at least three children with an Image.
    /// </summary>
    public void RemoveOneHealthBar()
    {
        if (healthPanel.transform.GetChild(2).GetComponent<Image>().color != Color.black)
        {
            healthPanel.transform.GetChild(2).GetComponent<Image>().color = Color.black;
        }
        else if (healthPanel.transform.GetChild(1).GetComponent<Image>().color != Color.black)
        {
            healthPanel.transform.GetChild(1).GetComponent<Image>().color = Color.black;
        }
        else if (healthPanel.transform.GetChild(0).GetComponent<Image>().color != Color.black)
        {
            healthPanel.transform.GetChild(0).GetComponent<Image>().color = Color.black;
        }
    }
    public void DeadScreen()
    {
        // The high score is saved before the ad and the panel changes.
        save();
        Advertisement.Show();
        deadScreenGO.SetActive(true);
        scoreText.transform.parent.gameObject.SetActive(false);
        exitButton.gameObject.SetActive(false);
        leftButton.gameObject.SetActive(false);
        rightButton.gameObject.SetActive(false);
        healthPanel.gameObject.SetActive(false);
        // The dead screen grows from zero scale to full size.
        deadScreenGO.transform.localScale = Vector3.zero;
        StartCoroutine(FadeInMenu(deadScreenGO.GetComponent<RectTransform>(), Vector3.one, Time.deltaTime * 0.2f));
        finalScoreText.text = score.ToString();
        objectsPassedText.text = objectsPassed.ToString();
        timeSpentPlayingText.text = Time.timeSinceLevelLoad.ToString() + "s";
    }
    void save()
    {
        // PlayerPrefs.GetInt returns 0 when the key is missing, so any positive first score is
        // stored.
        int highscore = PlayerPrefs.GetInt("score");
        if (highscore < score)
        {
            PlayerPrefs.SetInt("score", score);
        }
        PlayerPrefs.Save();
    }

    IEnumerator FadeInMenu(RectTransform panel, Vector3 target, float speed)
    {
        // The panel is activated before scaling so it is visible while it grows.
        panel.gameObject.SetActive(true);
        // The step is fixed from the frame when the coroutine starts. At 60 fps, with a speed of
        // 0.2 × 0.0167 and colorSpeed 120, step is about 0.0067. Each frame lerps from the current
        // scale, so the change eases out.
        float step = speed * Time.unscaledDeltaTime * colorSpeed;
        float t = 0f;
        while (t <= 1f)
        {
            t += step;
            panel.transform.localScale = Vector3.Lerp(panel.transform.localScale, target, t);
            // End-of-frame waits keep running while Time.timeScale is 0, so paused menus still
            // animate.
            yield return new WaitForEndOfFrame();
        }
        panel.transform.localScale = target;
        if (target == Vector3.zero)
        {
            // A panel shrunk to zero is also deactivated.
            panel.gameObject.SetActive(false);

        }
    }
    public void RestartLevel()
    {
        scoreText.transform.parent.gameObject.SetActive(true);
        exitButton.gameObject.SetActive(true);
        deadScreenGO.SetActive(false);
        leftButton.gameObject.SetActive(true);
        rightButton.gameObject.SetActive(true);
        healthPanel.gameObject.SetActive(true);
        for (int i = 0; i < 3; i++)
            healthPanel.transform.GetChild(i).GetComponent<Image>().color = Color.white;
        playerHandler.colliderCount = 0;
        GameObject.Find("GameController").GetComponent<GameHandler>().Restart();
        // Undoes any pause left by OpenMenu.
        Time.timeScale = 1;
        objectsPassed = 0;
        score = 0;
        scoreText.text = "score";
    }

    public void GoToMenu()
    {
        // Time.timeScale persists across scene loads, so it is reset before leaving.
        Time.timeScale = 1;
        SceneManager.LoadScene("MainMenu");
    }

    public void OpenMenu()
    {
        StartCoroutine(FadeInMenu(menu, Vector3.one, Time.deltaTime * 0.2f));
        Time.timeScale = 0;
    }
    public void CloseMenu()
    {
        // The menu is deactivated without shrinking, so its scale stays at one and the next
        // OpenMenu starts at full size.
        menu.gameObject.SetActive(false);
        Time.timeScale = 1;
    }
    public void OpenOptionsMenu()
    {
        // The main menu shrinks at the faster 0.5 rate while the options menu grows at 0.2. Both
        // coroutines run at once and use unscaled time because the game is paused.
        StartCoroutine(FadeInMenu(menu, Vector3.zero, Time.unscaledDeltaTime * 0.5f));
        StartCoroutine(FadeInMenu(optionsMenu, Vector3.one, Time.unscaledDeltaTime * 0.2f));
    }
    public void CloseOptionsMenu()
    {
        StartCoroutine(FadeInMenu(optionsMenu, Vector3.zero, Time.unscaledDeltaTime * 0.5f));
        StartCoroutine(FadeInMenu(menu, Vector3.one, Time.unscaledDeltaTime * 0.2f));
    }
}
