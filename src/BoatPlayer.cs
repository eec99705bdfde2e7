/*
 * Drives the player boat. Every frame it pushes the rigidbody forward at the current speed and
 * updates an energy meter. Swipes turn the boat, and a double tap at full energy spends the meter
 * on a ring power-up. Trigger contacts with tagged pickups give health, a speed boost, full energy
 * or temporary transparency. Rockets and meteors cost health, with one continue offer before
 * death. Several coroutines share state: SpeedUpInTime and ChangeSpeed both write speed,
 * ResetPower drains energy after PlayPowerUp, and TransparentRenderer toggles the collider and
 * material. UI display, effects and spawn range are passed on to MainUI and GameManager.
 */
using HedgehogTeam.EasyTouch;
using System.Collections;
using UnityEngine;

public class BoatPlayer : MonoBehaviour
{
    private GameManager gameManagerScript;
    private Rigidbody rigidbodyPlayer;
    private Main mainScript;
    private MainUI mainUiScript;
    private BoxCollider playerCollider;
    public GameObject warningObject;

    /// <summary>
    /// Energy meter, kept between 0 and maxEnergy; reaching maxEnergy arms the double-tap power-up.
    /// </summary>
    public float energy;
    public int health = 1; // mac dinh 1 mang
    private float currentKey;

    public GameObject ring;
    private SphereCollider ringCollider;
    private ParticleSystem ringParticle;
    /// <summary>
    /// Set by PlayPowerUp and used up on the next Update, where it drops energy just below
    /// maxEnergy.
    /// </summary>
    private bool isPowerUp;
    public ParticleSystem particalWhenSpeed;
    private Color white = new Color(1f, 1f, 1f, 1f);
    /// <summary>
    /// Offset that keeps the ring 0.1 units below the boat; ResetRing uses it too.
    /// </summary>
    private Vector3 ringPosY = new Vector3(0f, -0.1f, 0f);

    private MeshRenderer rendererMat;
    public Material mobileMat;
    public Material transparentMat;

    /// <summary>
    /// Written into the rigidbody velocity every frame; switches between nomalSpeed and speedMax.
    /// </summary>
    public float speed = 22f;
    private float speedMax = 29f;
    public float speedTurn = 2f;
    /// <summary>
    /// Speed restored after a boost; each IncreaseDifficult call lowers it by 0.1.
    /// </summary>
    private float nomalSpeed = 22f;

    public float maxEnergy = 5f;
    private float distanceMove = 0.5f;
    private float currentAngle = 90f;

    public AudioManager audioManager;
    private ParticleSystem particleElectricEnergy;
    private bool playedElectricFX;
    /// <summary>
    /// Records that the continue offer has been used, so the next time health reaches zero is
    /// fatal.
    /// </summary>
    private bool pressedContinue;

    /// <summary>
    /// Registers the handlers on EasyTouch's static events; OnDestroy removes them so the events
    /// stop pointing at a destroyed object.
    /// </summary>
    private void OnEnable()
    {
        EasyTouch.On_Swipe += OnSwipe;
        EasyTouch.On_DoubleTap += OnDoubleTap;
    }

    private void OnDestroy()
    {
        EasyTouch.On_Swipe -= OnSwipe;
        EasyTouch.On_DoubleTap -= OnDoubleTap;
    }

    private void OnDoubleTap(Gesture gesture)
    {
        // The power-up fires only at full energy. On the next frame PlayPowerUp's flag puts energy
        // just below maxEnergy, so further taps do nothing until the meter refills.
        if (energy >= maxEnergy)
        {
            PlayPowerUp();
            mainUiScript.DisplayIntroDoubleTap(false);
        }
    }

    private void OnSwipe(Gesture ges)
    {
        // Swipes shorter than 15 pixels are ignored.
        float v = (ges.position - ges.startPosition).magnitude;
        if (v > 15f)
        {
            Vector2 direction = ges.position - ges.startPosition;
            // Atan2(x, y) measures the angle clockwise from screen-up, so an upward swipe maps to
            // 0° (world forward) and a rightward one to 90°. For example, a swipe of (10, 10)
            // gives 45°.
            float angel = Mathf.Atan2(direction.x, direction.y) * 180 / Mathf.PI;
            Quaternion qt = Quaternion.Euler(Vector3.up * angel);
            // Each swipe event moves the boat 24% of the way toward that heading, so turning is
            // spread over successive events.
            transform.rotation = Quaternion.Slerp(transform.rotation, qt, 0.24f);
        }
    }

    public void IncreaseDifficult()
    {
        StartCoroutine(ChangeSpeed());
    }

    private IEnumerator ChangeSpeed()
    {
        // Waits while a boost is active so the boost keeps its full speed. Afterwards normal speed
        // drops by 0.1 (for example 22 to 21.9) and takes effect at once.
        while (speed == speedMax)
        {
            yield return new WaitForSeconds(Time.deltaTime);
        }
        nomalSpeed -= 0.1f;
        speed = nomalSpeed;
    }

    private void Start()
    {
        // Get Component
        rigidbodyPlayer = GetComponent<Rigidbody>();
        // Relies on the hierarchy: Main, MainUI and GameManager on a parent, the mesh renderer at
        // child 0/0, the electric particles at child 2, and a SphereCollider plus a child particle
        // system on the ring.
        mainScript = GetComponentInParent<Main>();
        mainUiScript = GetComponentInParent<MainUI>();
        gameManagerScript = GetComponentInParent<GameManager>();
        playerCollider = GetComponent<BoxCollider>();
        ringCollider = ring.GetComponent<SphereCollider>();
        ringParticle = ring.GetComponentInChildren<ParticleSystem>();
        rendererMat = transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>();
        particleElectricEnergy = transform.GetChild(2).GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        rigidbodyPlayer.velocity = transform.TransformDirection(Vector3.forward) * speed; // Forces player to move forward all time

        SetBlinkPowerBorder();

        //Set ring position
        ring.transform.position = transform.position + ringPosY;
    }

    /// <summary>
    /// Check collider trigger
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter(Collider other)
    {
        // Both handlers run for every trigger, and each reacts only to its own tags, so other tags
        // do nothing.
        OntriggerEnterItem(other);
        OntriggerEnterRocketMeteor(other);
    }

    private void OntriggerEnterItem(Collider other)
    {
        if (other.CompareTag("ItemHealth"))
        {
            GetItemHealth();
            GetItem(other);
        }
        else if (other.CompareTag("ItemMaxEnergy"))
        {
            GetItemMaxEnergy();
            GetItem(other);
        }
        else if (other.CompareTag("ItemSpeed"))
        {
            GetItemSpeed();
            GetItem(other);
            // Speed pickups play sound 2 on top of sound 0 from GetItem; a speed effect rolled by
            // a random pickup does not.
            audioManager.PlayAudio(2);
        }
        else if (other.CompareTag("ItemTangHinh"))
        {
            GetItemTangHinh();
            GetItem(other);
        }
        else if (other.CompareTag("ItemRandom"))
        {
            GetItemRandom();
            GetItem(other);
        }
    }

    /// <summary>
    /// Shared pickup handling: vibrates if the "Vibrate" preference is 1 (the default), hides the
    /// pickup, plays sound 0 and shows explosion effect 6 at the pickup's position.
    /// </summary>
    private void GetItem(Collider other)
    {
        if (PlayerPrefs.GetInt("Vibrate", 1) == 1)
        {
            Handheld.Vibrate();
        }
        other.gameObject.SetActive(false);
        audioManager.PlayAudio(0);
        gameManagerScript.PlayEffectExpolsion(other.transform.position, 6);
    }

    private void GetItemRandom()
    {
        // Integer Random.Range excludes the upper bound, so index is 0–3 and each of the four
        // effects has equal odds.
        int index = UnityEngine.Random.Range(0, 4);
        switch (index)
        {
            case 0:
                GetItemSpeed();
                break;

            case 1:
                GetItemTangHinh();
                break;

            case 2:
                GetItemMaxEnergy();
                break;

            case 3:
                GetItemHealth();
                break;

            default:
                GetItemHealth();
                break;
        }
    }

    private void GetItemTangHinh()
    {
        StartCoroutine(TransparentRenderer(5));
    }

    private void GetItemSpeed()
    {
        StartCoroutine(SpeedUpInTime(6));
    }

    private IEnumerator SpeedUpInTime(float time)
    {
        // The boost lasts the given seconds. At the end speed returns to nomalSpeed as it is then,
        // including any IncreaseDifficult reductions made in the meantime.
        speed = speedMax;
        particalWhenSpeed.Play();
        yield return new WaitForSeconds(time);
        particalWhenSpeed.Stop();
        speed = nomalSpeed;
    }

    private void GetItemMaxEnergy()
    {
        // SetBlinkPowerBorder sees the full meter on the next frame and starts the electric effect
        // and the double-tap hint.
        energy = maxEnergy;
    }

    private void GetItemHealth()
    {
        health += 1;
        mainUiScript.DisplayHealth(health);
    }

    /// <summary>
    /// OnTriggreEnter when collider with Ring or Meteor
    /// </summary>
    /// <param name="other"></param>
    private void OntriggerEnterRocketMeteor(Collider other)
    {
        if (other.CompareTag("Rocket") || other.CompareTag("MediumRocket") || other.CompareTag("BigRocket") || other.CompareTag("Meteor"))
        {
            // The collider is disabled for 3 seconds after a hit, so overlapping obstacles cost no
            // further health during that time.
            health -= 1;
            if (PlayerPrefs.GetInt("Vibrate", 1) == 1)
            {
                Handheld.Vibrate();
            }
            mainUiScript.DisplayHealth(health);
            StartCoroutine(TransparentRenderer(3));
            // Only exactly zero triggers this. Example: starting at 1, a hit gives 0 and a
            // continue is offered. IncreaseHealthAfterPressContinue restores 1, and the next hit
            // gives 0 again and runs DeathPlayer.
            if (health == 0)
            {
                if (!pressedContinue)
                {
                    mainUiScript.AskContinueGame();
                    pressedContinue = true;
                }
                else
                {
                    DeathPlayer();
                }
            }
        }
    }

    public void IncreaseHealthAfterPressContinue()
    {
        health += 1;
        mainUiScript.DisplayHealth(health);
        // A shorter 1.5 s of transparency after continuing.
        StartCoroutine(TransparentRenderer(1.5f));
    }

    public void SetActiveWarningObj(bool b)
    {
        warningObject.SetActive(b);
    }

    /// <summary>
    /// Death player
    /// </summary>
    public void DeathPlayer()
    {
        // Clearing Main.isAlive makes PlayPowerUp return early from then on.
        Main.isAlive = false;
        gameManagerScript.PlayEffectExpolsion(transform.position, 5);
        particalWhenSpeed.Play();
        // Stops boost, drain and transparency coroutines before the object is deactivated.
        StopAllCoroutines();
        mainScript.OnGameOver();
        gameObject.SetActive(false);
    }

    private void SetBlinkPowerBorder()
    {
        // Clamp, then decay: between 0 and maxEnergy the meter loses 0.005 per frame, about 0.3
        // per second at 60 fps.
        if (energy < 0)
        {
            energy = 0;
        }

        if (energy > 0 && energy < maxEnergy)
        {
            energy -= 0.005f;
        }

        if (isPowerUp)
        {
            // Subtracting deltaTime leaves energy just under maxEnergy. This keeps the full-energy
            // check below from firing and lets both drains work on the meter.
            energy = maxEnergy - Time.deltaTime;
            isPowerUp = false;
        }

        // playedElectricFX keeps the effect and hint from restarting every frame at full energy;
        // ResetPower clears it.
        if (energy >= maxEnergy && !playedElectricFX)
        {
            particleElectricEnergy.Play();
            playedElectricFX = true;
            mainUiScript.DisplayIntroDoubleTap(true);
        }

        mainUiScript.BlinkPowerBorder(energy);
        // The energy display gets a fraction; for example 2.5 of 5 gives 0.5.
        mainUiScript.DisplayEnergy(energy / maxEnergy);
    }

    /// <summary>
    /// PlayPowerUp  when double tap to screen
    /// </summary>
    public void PlayPowerUp()
    {
        if (!Main.isAlive)
        {
            return;
        }
        // Widens the enemy spawn angle while the ring is active; ResetPower restores it.
        gameManagerScript.ChangeRangeWhenSkill();
        // The enabled ring collider lets enemies detect the "Ring" tag and destroy themselves.
        ringCollider.enabled = true;
        ringParticle.Play();
        isPowerUp = true;
        warningObject.SetActive(false);

        if (PlayerPrefs.GetInt("Vibrate", 1) == 1)
        {
            Handheld.Vibrate();
        }
        particleElectricEnergy.Stop();
        //Reset ring power when input
        ResetRing();
        // ResetPower drains 0.02 every 0.025 s, about 0.8 per second. Together with the per-frame
        // decay, a full meter of 5 lasts roughly 4.5 s at 60 fps.
        StartCoroutine(ResetPower());
        StartCoroutine(ZoomRing(0.7f));
    }

    /// <summary>
    /// Reset ring position
    /// </summary>
    private void ResetRing()
    {
        ring.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        ring.transform.position = transform.position + ringPosY;
    }

    private IEnumerator ResetPower()
    {
        while (energy > 0)
        {
            yield return new WaitForSeconds(0.025f);
            energy -= 0.02f;
        }
        // At zero energy the power-up ends: spawn range, ring collider, particles and warning
        // object return to normal, and the electric effect can play again when the meter next
        // fills.
        gameManagerScript.ChangeRangeWhenSkillOff();
        playedElectricFX = false;
        ringCollider.enabled = false;
        ringParticle.Stop();
        warningObject.SetActive(true);
    }

    /// <summary>
    /// Zoom ring size power up
    /// </summary>
    /// <returns></returns>
    private IEnumerator ZoomRing(float time)
    {
        float elapsedTime = 0;
        // Starts at 0.2, the same scale ResetRing sets, and grows by 4 × deltaTime per step.
        Vector3 currentScale = new Vector3(0.2f, 0.2f, 0.2f); //start ring size
        while (elapsedTime < time)
        {
            float deltaTime = Time.deltaTime;
            currentScale += new Vector3(deltaTime * 4, deltaTime * 4, deltaTime * 4);
            ring.transform.localScale = currentScale;
            // The loop counts steps, not seconds. 0.7 / 0.009 is about 78 steps, so at 60 fps the
            // ring grows for about 1.3 s, adding about 0.067 per step to end near scale 5.4.
            elapsedTime += 0.009f;
            yield return new WaitForSeconds(deltaTime);
        }
    }

    /// <summary>
    /// Handle transparent renderer material
    /// </summary>
    /// <returns></returns>
    public IEnumerator TransparentRenderer(float time)
    {
        // With the collider off, neither hits nor pickups register until the time elapses; the
        // transparent material shows this state.
        playerCollider.enabled = false;
        rendererMat.material = transparentMat;
        yield return new WaitForSeconds(time);
        playerCollider.enabled = true;
        rendererMat.material = mobileMat;
    }
}
