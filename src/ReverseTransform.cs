/*
 * In reverse mode, flips this object's y position across zero once, when it starts.
 */
using UnityEngine;

public class ReverseTransform : MonoBehaviour
{
    private void Start()
    {
        if(PlayerPrefs.GetInt("reverse", 0) == 1)
        {
            transform.position = new Vector3(transform.position.x, -transform.position.y, transform.position.z);
        }
    }
}
