using UnityEngine;
using System.Collections;

/// <summary>
/// return gameobject when use from pool
/// spawm enemy, item object
/// play effect expolsion
/// </summary>
public class GameManager : MonoBehaviour
{
    public GameObject player;
    [HideInInspector]
    public Pool poolScript;
    public GameObject effect;

    private Vector3 playerPos;
    private Vector3 playerDirection;
    private float timer;
    private bool spawnedMeteor;
    [HideInInspector]
    public int timeSpawnMeteor = 11;
    [HideInInspector]
    public int timeSpawnItem = 14;
    private int rangeSpawn = 100;

    public void Awake()
    {
        poolScript = GetComponentInChildren<Pool>();
    }

    /// <summary>
    /// timer only accumulates here.
    /// </summary>
    void Update()
    {
        timer += Time.deltaTime;
    }

    /// <summary>
    ///  spawn enemy when game start
    /// </summary>
    /// <returns></returns>
    public IEnumerator FirstTimeRandomEnemy()
    {
        // Opening wave: one small rocket 21 units behind, then three more 30 units behind a second
        // apart, all with no angular spread.
        GetPosDirection(poolScript.GetRocket(), 21f, 0);
        for (int i = 0; i < 3; i++)
        {
            yield return new WaitForSeconds(1);
            GetPosDirection(poolScript.GetRocket(), 30f, 0);
        }
    }

    /// <summary>
    /// spawn random big rocket
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public IEnumerator RandomBigRocket(float time)
    {
        yield return new WaitForSeconds(time);
        // Respawn is skipped when the pool has no free rocket of that size.
        if (poolScript.listFreeBigRocket.Count > 0)
        {
            GetPosDirection(poolScript.GetBigRocket(), 36f, rangeSpawn);
        }
    }

    /// <summary>
    /// spawn random medium rocket
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public IEnumerator RandomMediumRocket(float time)
    {
        yield return new WaitForSeconds(time);
        if (poolScript.listFreeMediumRocket.Count > 0)
        {
            GetPosDirection(poolScript.GetMediumRocket(), 33f, rangeSpawn);
        }
    }

    /// <summary>
    /// spawn random small rocket
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public IEnumerator RandomSmallRocket(float time)
    {
        yield return new WaitForSeconds(time);
        if (poolScript.listFreeSmallRocket.Count > 0)
        {
            GetPosDirection(poolScript.GetRocket(), 30f, rangeSpawn); //get postion
        }
    }

    /// <summary>
    ///  get posstion, direciton and rotate enemy object
    /// </summary>
    /// <param name="enemy"></param>
    /// <param name="distance"></param>
    /// <param name="range"></param>
    private void GetPosDirection(GameObject enemy, float distance, float range)
    {
        playerPos = player.transform.position; //get position

        playerDirection = player.transform.forward; //get direciton

        // Spawns behind the player along its facing at the given distance.
        enemy.transform.position = playerPos - playerDirection * distance; //get distance

        enemy.transform.localRotation = player.transform.rotation; //get rotation

        // Swings the spawn point around the player by up to plus or minus range degrees, so
        // rockets can come from the sides.
        enemy.transform.RotateAround(player.transform.position, Vector3.up, Random.Range(-range, range));

        enemy.SetActive(true);
    }

    /// <summary>
    /// If player use power up skill, it will increase spawning rocket to max range
    /// </summary>
    public void ChangeRangeWhenSkill()
    {
        // A wider arc during the blast spreads rockets away from behind the player.
        rangeSpawn = 160;
    }

    /// <summary>
    /// If player not use power up skill, it will set spawning rocket to normal range
    /// </summary> 
    public void ChangeRangeWhenSkillOff()
    {
        rangeSpawn = 100;
    }

    /// <summary>
    /// Spawn Meteor
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public IEnumerator SpawnMeteor(float time)
    {
        yield return new WaitForSeconds(time);
        // Meteors reposition only when the current group is over 94 units away, so they never jump
        // while near the player; otherwise retry after 1 second.
        if (CheckDistance(poolScript.meteors, player, 94))// big distanct, more interesting
        {
            poolScript.EnableMeteors();
            poolScript.meteors.transform.position = player.transform.position + player.transform.forward * 94;
            // Next meteor after 11 to 16.5 seconds with the default interval.
            StartCoroutine(SpawnMeteor(timeSpawnMeteor * Random.Range(1f, 1.5f)));
        }
        else
        {
            StartCoroutine(SpawnMeteor(1));
        }
    }

    /// <summary>
    /// Check distance between two gameobject
    /// </summary>
    /// <param name="obj1"></param>
    /// <param name="obj2"></param>
    /// <param name="distance"></param>
    /// <returns></returns>
    private bool CheckDistance(GameObject obj1, GameObject obj2, float distance)
    {
        if (Vector3.Distance(obj1.transform.position, obj2.transform.position) > distance)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Spawn item
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public IEnumerator SpawnItem(float time)
    {
        yield return new WaitForSeconds(time);
        GameObject item; 
        // Retries each frame until the chosen item is more than 30 units from the player, so an
        // item near the player is not moved.
        do
        {
            yield return new WaitForSeconds(Time.deltaTime);
            item = GetRandomItem();

        } while (!CheckDistance(item, player, 30));

        // An item still active from an earlier spawn keeps its rotate coroutine.
        bool rotating = item.activeSelf;
        item.SetActive(true);
        // Activated before positioning; both happen in the same frame, so the old position is
        // never rendered.
        item.transform.position = player.transform.position + player.transform.forward * 30;
        if (!rotating)
        {
            StartCoroutine(RotateItem(item));
        }
        // Self-rescheduling: 14 to 28 seconds with the default interval.
        StartCoroutine(SpawnItem(timeSpawnItem * Random.Range(1f, 2f)));
    }

    /// <summary>
    /// Rotate item object for interesting
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public IEnumerator RotateItem(GameObject item )
    {
        // Stops when the item is picked up and deactivated.
        while (item.activeInHierarchy)
        {
            yield return new WaitForSeconds(0.05f);
            item.transform.Rotate(new Vector3(0, 4, 0)); //tang rotate Y
        }
    }

    /// <summary>
    /// Get Random item
    /// </summary>
    /// <returns></returns>
    public GameObject GetRandomItem()
    {
        // Index 0 to 4; the default case is never reached.
        int index = Random.Range(0, 5);
        switch (index)
        {
            case 0:
                return poolScript.itemHealth;

            case 1:
                return poolScript.itemMaxEnergy;

            case 2:
                return poolScript.itemRandom;

            case 3:
                return poolScript.itemTangHinh;

            case 4:
                return poolScript.itemSpeed;

            default:
                return poolScript.itemRandom; //default
        }
    }

    private GameObject GetEffect(int type)
    {
        // Type 0 scans children 0 to 4 for an inactive explosion; if all are active it returns
        // child 4 and restarts it.
        GameObject G = effect.transform.GetChild(type).gameObject;
        if (type == 0)
        {
            for (int i = 0; i < 5; i++)
            {
                if (G.activeInHierarchy)
                {
                    G = effect.transform.GetChild(i).gameObject;
                }
                else
                    break;
            }
        }
        return G;
    }

    public void PlayEffectExpolsion(Vector3 position, int type)
    {
        GameObject explosionEff = GetEffect(type);
        explosionEff.transform.localPosition = position;
        explosionEff.SetActive(true);
    }
}
