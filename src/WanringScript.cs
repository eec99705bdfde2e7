/*
 * Follows the player just below the boat, and shows a warning while a rocket overlaps the trigger.
 * Each physics step hides the sprite before trigger callbacks turn it back on.
 */
using UnityEngine;

public class WanringScript : MonoBehaviour
{
    private SpriteRenderer warningSprite;
    public Transform player;
    private BoatPlayer boatPlayerScript;
    private Vector3 warningPos = new Vector3(0, -0.52f, 0);
    // Use this for initialization
    void Start()
    {
        warningSprite = GetComponent<SpriteRenderer>();
        boatPlayerScript = player.GetComponent<BoatPlayer>();
    }

    // Update is called once per frame
    void Update()
    {
        transform.position = player.position + warningPos;
    }
    void FixedUpdate()
    {
        warningSprite.enabled = false;
    }
    void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Rocket") || other.CompareTag("MediumRocket") || other.CompareTag("BigRocket"))
        {
            // Charges the player 1.2 energy per second of overlap.
            boatPlayerScript.energy += Time.deltaTime * 1.2f;
            warningSprite.enabled = true;
        }
    }
}
