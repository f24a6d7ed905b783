/*
 * Every 4 seconds, after a 1 second delay, plays the sprites once as an animation on this
 * RectTransform.
 */
using UnityEngine;

public class AnimControl : MonoBehaviour
{
    public Sprite[] sprites;
    public float speed;
    private RectTransform rect;

    private void Start()
    {
        rect = GetComponent<RectTransform>();
        InvokeRepeating("Animate", 1f, 4f);
    }

    private void Animate()
    {
        LeanTween.play(rect, sprites).setTime(speed).setLoopOnce().setEaseOutQuad();
    }
}
