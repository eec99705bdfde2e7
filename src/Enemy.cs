/*
 * Steers a pooled enemy toward the player and handles its collisions. Each frame it turns
 * gradually toward a target found through the hierarchy and sets its velocity along its facing.
 * When it touches another rocket, it scores by that rocket's size, returns the rocket to the pool
 * and schedules a replacement on GameManager. Contact with the ring or a meteor instead removes
 * this enemy through DestroyRocket, with the same size-based score and respawn.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    private GameManager gameManagerScript;
    private Transform target;
    private Rigidbody rigidbodyEnemy;
    private Main mainScript;
    private Pool poolScript;
    private BoatPlayer boatPlayerScript;
    private AudioManager audioManager;

    public float speed = 17f;
    public float speedTurn = 1.9f;

    private void Start()
    {
        rigidbodyEnemy = GetComponent<Rigidbody>();
        mainScript = GetComponentInParent<Main>();
        // The target is three levels deep under the grandparent's first child. BoatPlayer sits on
        // the target's parent, and the AudioManager on the grandparent's child at index 5.
        target = transform.parent.parent.GetChild(0).GetChild(0).GetChild(0);
        boatPlayerScript = target.parent.GetComponent<BoatPlayer>();
        gameManagerScript = GetComponentInParent<GameManager>();
        poolScript = transform.parent.parent.GetComponentInChildren<Pool>();
        audioManager = transform.parent.parent.GetChild(5).GetComponent<AudioManager>();
    }

    private void Update()
    {
        FollowTarget();
    }

    private void FollowTarget()
    {
        Vector3 targetPoint = target.position - transform.position;
        Quaternion lookRotation = Quaternion.LookRotation(targetPoint);
        // Turning by speedTurn × deltaTime covers only a fraction per frame, for example 1.9 ×
        // 0.016 ≈ 3%.
        transform.localRotation = Quaternion.Slerp(transform.localRotation, lookRotation, speedTurn * Time.deltaTime);
        // Velocity is overwritten every frame, so pushes from collisions do not persist.
        rigidbodyEnemy.velocity = transform.TransformDirection(Vector3.forward) * speed;
    }

    private void OnTriggerEnter(Collider other)
    {
        // All five checks run, and each acts only on its own tag.
        OnTriggerRocket(other);
        OnTriggerMediumRocket(other);
        OnTriggerBigRocket(other);
        OnTriggerMeteor(other);
        OnTriggerRing(other);
    }

    private void OnTriggerRing(Collider other)
    {
        if (other.CompareTag("Ring"))
        {
            DestroyRocket();
        }
    }

    private void OnTriggerRocket(Collider other)
    {
        // In an enemy-on-enemy hit, each side removes the other rather than itself. The respawn
        // coroutine runs on GameManager, so it keeps going after this object is deactivated.
        if (other.CompareTag("Rocket"))
        {
            mainScript.AddScore(1);
            audioManager.PlayAudio(1);
            gameManagerScript.poolScript.RemoveRocket(other.gameObject);
            gameManagerScript.PlayEffectExpolsion(transform.position, 0);
            // The float Random.Range(0.2, 2) times 0.5 gives a 0.1–1 s delay; medium uses 0.6
            // (0.12–1.2 s) and big uses 0.4 (0.08–0.8 s).
            gameManagerScript.StartCoroutine(gameManagerScript.RandomSmallRocket((Random.Range(0.2f, 2) * 0.5f)));
        }
    }

    private void OnTriggerMediumRocket(Collider other)
    {
        if (other.CompareTag("MediumRocket"))
        {
            mainScript.AddScore(2);
            audioManager.PlayAudio(1);
            gameManagerScript.poolScript.RemoveMediumRocket(other.gameObject);
            gameManagerScript.PlayEffectExpolsion(transform.position, 0);
            gameManagerScript.StartCoroutine(gameManagerScript.RandomMediumRocket((Random.Range(0.2f, 2) * 0.6f)));
        }
    }

    private void OnTriggerBigRocket(Collider other)
    {
        if (other.CompareTag("BigRocket"))
        {
            mainScript.AddScore(3);
            audioManager.PlayAudio(1);
            gameManagerScript.poolScript.RemoveBigRocket(other.gameObject);
            gameManagerScript.PlayEffectExpolsion(transform.position, 0);
            gameManagerScript.StartCoroutine(gameManagerScript.RandomBigRocket((Random.Range(0.2f, 2) * 0.4f)));
        }
    }

    private void OnTriggerMeteor(Collider other)
    {
        if (other.CompareTag("Meteor"))
        {
            other.gameObject.SetActive(false);
            DestroyRocket();
        }
    }

    private void DestroyRocket()
    {
        gameManagerScript.PlayEffectExpolsion(transform.position, 0);
        audioManager.PlayAudio(1);
        // This object's own tag picks the score, pool list and respawn delay; with none of the
        // three tags it only gets the explosion and sound.
        if (transform.CompareTag("Rocket"))
        {
            mainScript.AddScore(1);
            gameManagerScript.poolScript.RemoveRocket(gameObject);
            gameManagerScript.StartCoroutine(gameManagerScript.RandomSmallRocket((Random.Range(0.2f, 2) * 0.5f)));
        }
        else if (transform.CompareTag("MediumRocket"))
        {
            mainScript.AddScore(2);
            gameManagerScript.poolScript.RemoveMediumRocket(gameObject);
            gameManagerScript.StartCoroutine(gameManagerScript.RandomMediumRocket((Random.Range(0.2f, 2) * 0.6f)));
        }
        else if (transform.CompareTag("BigRocket"))
        {
            mainScript.AddScore(3);
            gameManagerScript.poolScript.RemoveBigRocket(gameObject);
            gameManagerScript.StartCoroutine(gameManagerScript.RandomBigRocket((Random.Range(0.2f, 2) * 0.4f)));
        }
    }
}
