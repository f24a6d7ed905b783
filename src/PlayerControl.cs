/*
 * Ends the round when the box touches a "leftObject" or "rightObject" obstacle: the sprite is
 * hidden, the particle object is shown and the fail sound plays.
 */
using UnityEngine;

public class PlayerControl : MonoBehaviour
{
    public GameObject particleObject;
    private SpriteRenderer spriteRenderer;

    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("leftObject"))
        {
            spriteRenderer.enabled = false;
            particleObject.SetActive(true);
            // Zero speed freezes every moving obstacle. Clearing isGameRunning stops the speed
            // ramp and input before ShowGameOver records the score.
            GameManager.instance.speed = 0f;
            SoundManager.instance.PlayFailSound();
            GameManager.instance.isGameRunning = false;
            GameManager.instance.ShowGameOver();
        }
        else if (other.gameObject.CompareTag("rightObject"))
        {
            spriteRenderer.enabled = false;
            particleObject.SetActive(true);
            GameManager.instance.speed = 0f;
            SoundManager.instance.PlayFailSound();
            GameManager.instance.isGameRunning = false;
            GameManager.instance.ShowGameOver();
        }
    }
}
