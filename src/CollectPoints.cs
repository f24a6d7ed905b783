/*
 * Adds one point through GameManager when this trigger touches a "point"-tagged collider.
 */
using UnityEngine;

public class CollectPoints : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("point"))
        {
            GameManager.instance.UpdateScore();
        }
    }
}
