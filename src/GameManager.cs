/*
 * Runs one round of the two-box game by reading touches, sliding the two player boxes, starting
 * the obstacle flow and keeping the score. A tap passes from InputLeft or InputRight to
 * HandleLeftInput or HandleRightInput, and then to StartGame, which fires the first obstacles or
 * advances the tutorial. While a round runs, Update raises the shared speed that MoveObject reads
 * every frame. CollectPoints calls UpdateScore, and PlayerControl ends the round and calls
 * ShowGameOver.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public RectTransform gameOverMenu, fadeImage, tutorial;
    public Text scoreText, tapToStart, tutorialText, scoreTextMenu, highScoreText;
    public int totalPoints;
    public GameObject playerPrefabWhite, playerPrefabBlack;
    public float speed = 3f;
    /// <summary>
    /// Seconds left until the next speed raise; Update counts it down and resets it to 5.
    /// </summary>
    private float time = 5f;
    public bool isGameRunning, isTapStart, isTutorial, isSecondTutorial;
    private GameObject playerLeft, playerRight;
    /// <summary>
    /// True while a box is at its starting x, so its next tap moves it to the other spot: the left
    /// box goes from -0.45 to -2.5, the right box from 2.5 to 0.45.
    /// </summary>
    private bool leftCanClick, rightCanClick;
    /// <summary>
    /// Cleared when a move starts and set again by the tween's completion callback, so taps during
    /// the 0.08 s slide are ignored.
    /// </summary>
    private bool activeMoveLeft, activeMoveRight;
    private WaitForSeconds wfs = new WaitForSeconds(1.5f);
    private int tutorialCount;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // A stored "tutorial" value of 0, which is also the default, shows the tutorial panel
        // instead of the tap-to-start prompt.
        if (PlayerPrefs.GetInt("tutorial", 0) == 0)
        {
            isTutorial = true;
            tapToStart.gameObject.SetActive(false);
            tutorialCount = 0;
            isSecondTutorial = false;
            tutorial.gameObject.SetActive(true);
            tutorialText.text = "Touch left side and right side to control 2 boxes";
        }
        else
        {
            isTutorial = false;
            isTapStart = true;
            tapToStart.gameObject.SetActive(true);
        }

        playerLeft = Instantiate(playerPrefabBlack, new Vector3(-0.45f, 0, 0), Quaternion.identity);
        playerRight = Instantiate(playerPrefabWhite, new Vector3(2.5f, 0, 0), Quaternion.identity);

        leftCanClick = true;
        rightCanClick = true;
        activeMoveLeft = true;
        activeMoveRight = true;
        isGameRunning = false;
        time = 5f;
        totalPoints = 0;
        scoreText.text = "0";
    }

    private void Update()
    {
        if (isGameRunning)
        {
            time -= Time.deltaTime;

            // Example: starting at speed 3.5, 20 seconds of play give four raises, so 3.5 + 4 ×
            // 0.175 = 4.2.
            if (time <= 0)
            {
                speed += 0.175f;
                time = 5f;
            }

            InputLeft();
            InputRight();
        }
        else
        {
            // Before a round starts, input is read only in tap-to-start or tutorial mode. After a
            // game over both flags are false, so taps do nothing.
            if (isTapStart || isTutorial)
            {
                InputLeft();
                InputRight();
            }
        }
    }

    public void UpdateScore()
    {
        totalPoints++;
        scoreText.text = totalPoints.ToString();
    }

    public void ShowGameOver()
    {
        // The high score is read again after the possible save so the label shows the new best
        // when this round beats it.
        int highScore = PlayerPrefs.GetInt("highScore", 0);
        scoreTextMenu.text = totalPoints.ToString();
        scoreText.gameObject.SetActive(false);

        if (totalPoints > highScore)
        {
            PlayerPrefs.SetInt("highScore", totalPoints);
        }

        highScore = PlayerPrefs.GetInt("highScore", 0);
        highScoreText.text = highScore.ToString();

        StartCoroutine(WaitForGameOver());
        GalmeLin.Utils.SetLastScores("scores", totalPoints);
    }

    IEnumerator WaitForGameOver()
    {
        yield return wfs;
        GalmeLin.Utils.FadeInImage(fadeImage);
        GalmeLin.Utils.ScaleUpOnly(gameOverMenu);
    }

    private void InputRight()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);

            // Only touches that just began count. A touch exactly on the midline matches neither
            // side, and the first match clears activeMoveRight, so further touches in the same
            // frame are skipped.
            if (touch.position.x > Screen.width / 2 && touch.phase == TouchPhase.Began && activeMoveRight)
            {
                HandleRightInput();
            }
        }
    }

    private void InputLeft()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);

            if (touch.position.x < Screen.width / 2 && touch.phase == TouchPhase.Began && activeMoveLeft)
            {
                HandleLeftInput();
            }
        }
    }

    private void HandleLeftInput()
    {
        activeMoveLeft = false;
        SoundManager.instance.PlayMoveSound();
        if (leftCanClick)
        {
            leftCanClick = false;
            LeanTween.moveX(playerLeft, -2.5f, 0.08f).setOnComplete(() => { activeMoveLeft = true; });
        }
        else
        {
            leftCanClick = true;
            LeanTween.moveX(playerLeft, -0.45f, 0.08f).setOnComplete(() => { activeMoveLeft = true; });
        }

        StartGame();
    }

    private void HandleRightInput()
    {
        activeMoveRight = false;
        SoundManager.instance.PlayMoveSound();
        if (rightCanClick)
        {
            rightCanClick = false;
            LeanTween.moveX(playerRight, 0.45f, 0.08f).setOnComplete(() => { activeMoveRight = true; });
        }
        else
        {
            rightCanClick = true;
            LeanTween.moveX(playerRight, 2.5f, 0.08f).setOnComplete(() => { activeMoveRight = true; });
        }

        StartGame();
    }

    public void StartGame()
    {
        isTapStart = false;
        tapToStart.gameObject.SetActive(false);

        // Outside the tutorial, the first tap fires one obstacle per side; after that, MoveObject
        // triggers keep firing more.
        if (!isGameRunning && !isTutorial)
        {
            ObjectPool.instance.FireLeft();
            ObjectPool.instance.FireRight();
            isGameRunning = true;
        }
        else if (isTutorial)
        {
            tutorialCount++;

            // The third tap releases the first obstacles. Any tap after it but before
            // TutorialPause ends does nothing, because isSecondTutorial is still false.
            if (tutorialCount == 3)
            {
                tutorialText.text = "Ready !";
                ObjectPool.instance.FireLeft();
                ObjectPool.instance.FireRight();
                StartCoroutine(TutorialPause());
            }
            else if (tutorialCount > 3 && isSecondTutorial)
            {
                // Ending the tutorial sets speed to 3.5 and saves the flag so later launches skip
                // the tutorial.
                speed = 3.5f;
                isTutorial = false;
                tutorial.gameObject.SetActive(false);
                isGameRunning = true;
                PlayerPrefs.SetInt("tutorial", 1);
            }
        }
    }

    IEnumerator TutorialPause()
    {
        yield return new WaitForSeconds(1.0f);
        // A speed of 0 holds every MoveObject in place until the next tap ends the tutorial.
        speed = 0f;
        tutorialText.text = "don't hit triangle obstacles. tap to continue";
        isSecondTutorial = true;
    }
}
