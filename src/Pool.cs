/*
 * Creates all spawnable objects once at load and recycles them: three rocket sizes through free
 * and used lists, a 3×3 background grid, a single meteor group and one instance of each item.
 * Gameplay objects are parented under the second child of this object's parent. Background tiles
 * go under the shaker object. A Get call moves the last free rocket to the used list without
 * activating it. A Remove call deactivates the rocket and moves it back, so free rockets are
 * always inactive.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pool : MonoBehaviour
{
    [Header("Prefab")]
    public GameObject prefabSmallRocket;
    public GameObject prefabMediumRocket;
    public GameObject prefabBigRocket;
    public GameObject prefabBackground;
    public GameObject prefabArrayMeteor;
    /// <summary>
    /// Parent for the background tiles, separate from the other spawned objects.
    /// </summary>
    public GameObject backgroudShaker;

    public GameObject prefabItemMaxEnergy;
    public GameObject prefabItemHealth;
    public GameObject prefabItemRandom;
    public GameObject prefabItemSpeed;
    public GameObject prefabItemTangHinh;

    [HideInInspector]
    public List<GameObject> listFreeSmallRocket = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> listFreeMediumRocket = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> listFreeBigRocket = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> listBackgound = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> listUsedSmallRocket = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> listUsedMediumRocket = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> listUsedBigRocket = new List<GameObject>();
    /// <summary>
    /// Single shared instances, not pooled lists; each exists once for the whole scene.
    /// </summary>
    [HideInInspector]
    public GameObject meteors, itemMaxEnergy, itemHealth, itemRandom, itemSpeed, itemTangHinh;
    /// <summary>
    /// The parent transform; its child at index 1 must exist before Awake, since every gameplay
    /// object is attached to it.
    /// </summary>
    private Transform gameManager;

    [HideInInspector]
    public int amountSmallRocket = 4, amountMediumRocket = 2, amountBigRocket = 2;
    /// <summary>
    /// Shared scratch fields reused by the init loops.
    /// </summary>
    private GameObject temp;
    private int i;
    /// <summary>
    /// Runs before any Start, so MoveBackground can read a full background list.
    /// </summary>
    void Awake()
    {

        gameManager = transform.parent;

        Initial();
        EnableBacground();
    }

    private void Initial()
    {
        InitSmallRocket();
        InitMediumRocket();
        InitBigRocket();
        InitialBackground();
        InitialArrayMeteor();
        InitialItem();
    }
    private void InitialItem()
    {

        itemMaxEnergy = Instantiate(prefabItemMaxEnergy);
        itemMaxEnergy.transform.SetParent(gameManager.GetChild(1));

        itemHealth = Instantiate(prefabItemHealth);
        itemHealth.transform.SetParent(gameManager.GetChild(1));

        itemRandom = Instantiate(prefabItemRandom);
        itemRandom.transform.SetParent(gameManager.GetChild(1));

        itemSpeed = Instantiate(prefabItemSpeed);
        itemSpeed.transform.SetParent(gameManager.GetChild(1));

        itemTangHinh = Instantiate(prefabItemTangHinh);
        itemTangHinh.transform.SetParent(gameManager.GetChild(1));
    }

    private void InitialArrayMeteor()
    {
        meteors = Instantiate(prefabArrayMeteor);
        meteors.transform.SetParent(gameManager.GetChild(1));
    }

    /// <summary>
    /// Each meteor gets a random heading from 0 to 358 degrees, since the integer Random.Range
    /// excludes 359, while keeping its -90 tilt.
    /// </summary>
    public void EnableMeteors()
    {
        for (int i = 0; i < meteors.transform.childCount; ++i)
        {
            meteors.transform.GetChild(i).localRotation = Quaternion.Euler(new Vector3(-90, UnityEngine.Random.Range(0, 359), 0));
            meteors.transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    private void EnableBacground()
    {
        foreach (GameObject go in listBackgound)
        {
            go.SetActive(true);
        }

    }

    /// <summary>
    /// The free list must not be empty: the last index is then -1 and the indexer throws. Taking
    /// from the end avoids shifting the list.
    /// </summary>
    public GameObject GetRocket()
    {
        int _size = listFreeSmallRocket.Count - 1;
        GameObject _rocket = listFreeSmallRocket[_size];
        listUsedSmallRocket.Add(_rocket);
        listFreeSmallRocket.RemoveAt(_size);

        return _rocket;
    }

    public void RemoveRocket(GameObject rocket)
    {
        rocket.SetActive(false);
        listUsedSmallRocket.Remove(rocket);
        listFreeSmallRocket.Add(rocket);
    }
    public GameObject GetMediumRocket()
    {
        int _size = listFreeMediumRocket.Count - 1;
        GameObject _rocket = listFreeMediumRocket[_size];
        listUsedMediumRocket.Add(_rocket);
        listFreeMediumRocket.RemoveAt(_size);
        return _rocket;
    }
    public void RemoveMediumRocket(GameObject rocket)
    {
        rocket.SetActive(false);
        listUsedMediumRocket.Remove(rocket);
        listFreeMediumRocket.Add(rocket);
    }

    public GameObject GetBigRocket()
    {
        int _size = listFreeBigRocket.Count - 1;
        GameObject _rocket = listFreeBigRocket[_size];
        listUsedBigRocket.Add(_rocket);
        listFreeBigRocket.RemoveAt(_size);

        return _rocket;
    }

    public void RemoveBigRocket(GameObject rocket)
    {
        rocket.SetActive(false);
        listUsedBigRocket.Remove(rocket);
        listFreeBigRocket.Add(rocket);
    }

    /// <summary>
    /// The i and j loops each take -1, 0 and 1, placing nine tiles 67 units apart on x and z, from
    /// -67 to 67. Height keeps the prefab's local y.
    /// </summary>
    private void InitialBackground()
    {
        for (i = -1; i < 2; i++)
        {
            for (int j = -1; j < 2; j++)
            {
                temp = Instantiate(prefabBackground);
                temp.transform.SetParent(backgroudShaker.transform);
                temp.transform.position = new Vector3(i * 67, temp.transform.localPosition.y, j * 67);
                // Tiles stay hidden until EnableBacground turns them all on later in Awake.
                temp.SetActive(false);
                listBackgound.Add(temp);
            }
        }


    }


    private void InitSmallRocket()
    {
        for (i = 0; i < amountSmallRocket; i++)
        {
            temp = Instantiate(prefabSmallRocket);
            temp.transform.SetParent(gameManager.GetChild(1));
            temp.SetActive(false);
            listFreeSmallRocket.Add(temp);
        }
    }
    private void InitMediumRocket()
    {
        for (i = 0; i < amountMediumRocket; i++)
        {
            temp = Instantiate(prefabMediumRocket);
            temp.transform.SetParent(gameManager.GetChild(1));
            temp.SetActive(false);
            listFreeMediumRocket.Add(temp);
        }
    }
    private void InitBigRocket()
    {
        for (i = 0; i < amountBigRocket; i++)
        {
            temp = Instantiate(prefabBigRocket);
            temp.transform.SetParent(gameManager.GetChild(1));
            temp.SetActive(false);
            listFreeBigRocket.Add(temp);
        }
    }
}
