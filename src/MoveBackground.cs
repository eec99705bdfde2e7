/*
 * Keeps a 3×3 grid of background tiles under the player. When the player passes the outermost tile
 * position on one axis, the far row or column moves across to the other side. The tiles come from
 * Pool, whose Awake fills the list before this Start reads it. The cached extremes are refreshed
 * after every move, and each frame handles at most one axis.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveBackground : MonoBehaviour
{

    public Transform player;
    public GameObject poolObject;
    private Pool pool;
    private int i;
    private int sizeBackground;
    private float maxAxisX, minAxisX;
    private float maxAxisZ, minAxisZ;
    private List<Transform> background = new List<Transform>();
    void Awake()
    {
        pool = poolObject.GetComponent<Pool>();
    }
    void Start()
    {
        sizeBackground = pool.listBackgound.Count;
        getBackground();
        GetMaxAxisX();
        GetMaxAxisZ();
        GetMinAxisX();
        GetMinAxisZ();
    }
    void Update()
    {
        MoveBackgroundGame();
    }

    //Get maximum coordinates on X axis.
    public void GetMaxAxisX()
    {
        maxAxisX = minAxisX;
        for (i = 0; i < sizeBackground; i++)
        {
            if (background[i].position.x > maxAxisX)
            {
                maxAxisX = background[i].position.x;
            }
        }
    }
    // Get maximum coordinates on Z axis.
    public void GetMaxAxisZ()
    {
        maxAxisZ = minAxisZ;
        for (i = 0; i < sizeBackground; i++)
        {
            if (background[i].position.z > maxAxisZ)
            {
                maxAxisZ = background[i].position.z;
            }
        }
    }
    //Get minimum coordinates on X axis.
    public void GetMinAxisX()
    {
        minAxisX = maxAxisX;
        for (i = 0; i < sizeBackground; i++)
        {
            if (background[i].position.x < minAxisX)
            {
                minAxisX = background[i].position.x;
            }
        }
    }
    //Get minimum coordinates on Z axis.
    public void GetMinAxisZ()
    {
        minAxisZ = maxAxisZ;
        for (i = 0; i < sizeBackground; i++)
        {
            if (background[i].position.z < minAxisZ)
            {
                minAxisZ = background[i].position.z;
            }
        }
    }

    private void getBackground()
    {
        for (i = 0; i < sizeBackground; i++)
        {
            background.Add(pool.listBackgound[i].transform);
        }
    }
    //Move background.
    private void MoveBackgroundGame()
    {
        if (player.position.x < minAxisX)
        {
            MoveMaxPositionX();
            GetMaxAxisX();
            GetMinAxisX();
        }
        else if (player.position.x > maxAxisX)
        {
            MoveMinPositionX();
            GetMaxAxisX();
            GetMinAxisX();
        }
        else if (player.position.z < minAxisZ)
        {
            MoveMaxPositionZ();
            GetMaxAxisZ();
            GetMinAxisZ();
        }
        else if (player.position.z > maxAxisZ)
        {
            MoveMinPositionZ();
            GetMaxAxisZ();
            GetMinAxisZ();
        }

    }

    #region Function
    /// <summary>
    /// Moves every tile sitting exactly on the minimum by 201, three 67-unit tiles. The outermost
    /// column then lands one step beyond the opposite edge.
    /// </summary>
    private void MoveMinPositionX()
    {

        for (i = 0; i < sizeBackground; i++)
        {
            if (background[i].localPosition.x == minAxisX)
            {
                background[i].localPosition += new Vector3(201, 0, 0);
            }

        }

    }
    private void MoveMaxPositionX()
    {

        for (i = 0; i < sizeBackground; i++)
        {
            if (background[i].localPosition.x == maxAxisX)
            {
                background[i].localPosition += new Vector3(-201, 0, 0);
            }

        }

    }
    private void MoveMinPositionZ()
    {

        for (i = 0; i < sizeBackground; i++)
        {
            if (background[i].localPosition.z == minAxisZ)
            {
                background[i].localPosition += new Vector3(0, 0, 201);
            }

        }

    }
    private void MoveMaxPositionZ()
    {

        for (i = 0; i < sizeBackground; i++)
        {
            if (background[i].localPosition.z == maxAxisZ)
            {
                background[i].localPosition += new Vector3(0, 0, -201);
            }

        }

    }
    #endregion
}
