/*
 * Builds two pools of obstacles, one per side of the screen, and launches them on request. Start
 * sizes the camera to referenceBox's width and creates objectCount pairs per side, all inactive,
 * at a height of 6, or -6 in reverse mode. FireLeft and FireRight take a random inactive object,
 * place it by its tag and activate it. MoveObject then moves it and deactivates it, which returns
 * it to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    public static ObjectPool instance;
    public GameObject objectLeftSideBlack, objectLeftSideWhite;
    public GameObject objectRightSideBlack, objectRightSideWhite;
    public List<GameObject> objectListLeft = new List<GameObject>();
    public List<GameObject> objectListRight = new List<GameObject>();
    public SpriteRenderer referenceBox;
    public int objectCount = 8;
    public float limitX;
    public Vector3 limitVector;
    private float y;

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

    void Start()
    {
        // Half the visible height is chosen so the visible width equals the box width. Example: a
        // box 5 units wide on a 1080×1920 screen gives 5 × 1920 / 1080 × 0.5 ≈ 4.44, so the view
        // is 8.89 tall and 5 wide.
        Camera.main.orthographicSize = referenceBox.bounds.size.x * Screen.height / Screen.width * 0.5f;
        limitVector = Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height / 2, 0));
        // limitX is the negated x of the screen's left edge at mid-height and serves as the outer
        // spawn x for both sides.
        limitX = -limitVector.x;
        y = 6f;

        if (PlayerPrefs.GetInt("reverse", 0) == 1)
        {
            y = -6f;
        }

        for (int i = 0; i < objectCount; i++)
        {
            var enemyObject = Instantiate(objectLeftSideBlack, new Vector3(limitX, y, 0), Quaternion.identity, transform);
            var enemyObject2 = Instantiate(objectRightSideBlack, new Vector3(-0.13f, y, 0), Quaternion.identity, transform);
            enemyObject.SetActive(false);
            enemyObject2.SetActive(false);
            // Each pass adds two objects, so each list ends with 2 × objectCount entries.
            objectListLeft.Add(enemyObject2);
            objectListLeft.Add(enemyObject);
        }

        for (int i = 0; i < objectCount; i++)
        {
            var enemyObjectRight = Instantiate(objectLeftSideWhite, new Vector3(0.13f, y, 0), Quaternion.identity, transform);
            var enemyObjectRight2 = Instantiate(objectRightSideWhite, new Vector3(limitX, y, 0), Quaternion.identity, transform);
            enemyObjectRight.SetActive(false);
            enemyObjectRight2.SetActive(false);
            objectListRight.Add(enemyObjectRight2);
            objectListRight.Add(enemyObjectRight);
        }
    }

    public GameObject ReuseObjectLeft()
    {
        // The integer Random.Range excludes the count, so any index of the list can come up. The
        // draw repeats until an inactive object is found.
        int index = Random.Range(0, objectListLeft.Count);
        while(objectListLeft[index].activeInHierarchy)
        {
            index = Random.Range(0, objectListLeft.Count);
        }
        return objectListLeft[index];
    }

    public GameObject ReuseObjectRight()
    {
        int index = Random.Range(0, objectListRight.Count);
        while (objectListRight[index].activeInHierarchy)
        {
            index = Random.Range(0, objectListRight.Count);
        }
        return objectListRight[index];
    }

    public void FireLeft()
    {
        var obj = ReuseObjectLeft();

        // An object tagged "leftObject" goes to the outer x, -limitX; any other goes just left of
        // centre, at -0.13.
        if (obj.CompareTag("leftObject"))
        {
            obj.transform.position = new Vector3(-limitX, y, 0);
        }
        else
        {
            obj.transform.position = new Vector3(-0.13f, y, 0);
        }
        

        obj.SetActive(true);
    }

    public void FireRight()
    {
        var obj = ReuseObjectRight();

        if (obj.CompareTag("rightObject"))
        {
            obj.transform.position = new Vector3(limitX, y, 0);
        }
        else
        {
            obj.transform.position = new Vector3(0.13f, y, 0);
        }


        obj.SetActive(true);
    }
}
