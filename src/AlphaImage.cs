using UnityEngine;

/// <summary>
/// Fades this UI element's alpha toward 1 and back, repeating forever.
/// </summary>
public class AlphaImage : MonoBehaviour
{
    private RectTransform rect;

    // Start is called before the first frame update
    void Start()
    {
        rect = GetComponent<RectTransform>();
        LeanTween.alpha(rect, 1f, 1f).setLoopPingPong();
    }

}
