/*
 * Moves an obstacle each frame at GameManager's shared speed: upward when the stored "reverse"
 * value is 1, otherwise downward. Its trigger contacts either return it to the pool or fire the
 * next obstacle on that side, which keeps the flow going.
 */
using UnityEngine;

public class MoveObject : MonoBehaviour
{
    private bool isReverse;

    private void Start()
    {
        if(PlayerPrefs.GetInt("reverse", 0) == 1)
        {
            isReverse = true;
        }
        else
        {
            isReverse = false;
        }
    }

    void LateUpdate()
    {
        if (isReverse)
        {
            transform.Translate(0, Time.deltaTime * GameManager.instance.speed, 0);
        }
        else
        {
            transform.Translate(0, -Time.deltaTime * GameManager.instance.speed, 0);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("deactivate"))
        {
            // Once inactive, the object can be picked again by ObjectPool's reuse search.
            gameObject.SetActive(false);
            transform.position = Vector3.zero;
        }

        if (other.gameObject.CompareTag("leftTrigger"))
        {
            ObjectPool.instance.FireLeft();
        }

        if (other.gameObject.CompareTag("rightTrigger"))
        {
            ObjectPool.instance.FireRight();
        }
    }
}
