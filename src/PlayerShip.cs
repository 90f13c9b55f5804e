/*
 * Flies the player's ship toward the mouse. Update reads input, stores the direction to mousePos
 * in targetDir, and runs the gun timer, effects and camera choice. FixedUpdate then points the
 * ship along targetDir, thrusts while the left button is held and fires while the right button is
 * held. The nose is the local up axis, set directly through transform.up. Health falls through
 * DamagePlayer, including on hard collisions, and DestroyShip plays the explosion, throws gibs
 * outward, hides the mesh and removes this component after one second.
 */
using Cinemachine;
using UnityEngine;

public class PlayerShip : MonoBehaviour
{
    //Stats
    [Header("Health")]
    public int maxHealth;
    public int currentHealth;
    /// <summary>
    /// Set by DestroyShip; once true, Update and FixedUpdate skip input, steering and shooting, and
    /// DamagePlayer ignores hits.
    /// </summary>
    private bool isDead;

    //movement
    public CinemachineVirtualCamera CVC;
    Vector3 targetDir; // target direction for rotation
    /// <summary>
    /// Ref state for SmoothDampAngle in FixedUpdate, overwritten every physics step.
    /// </summary>
    public float velocity;
    public float trailDelay = 1f;
    public float rollDampen = 1f; //lower dampenings = more rotation, higher dampening = lower rot
    public float terminalV = 20f;
    public Transform mousePos;
    public float speed = 5f;
    /// <summary>
    /// Public because other scripts read rb.velocity from it; Start replaces any Inspector value
    /// with this object's Rigidbody.
    /// </summary>
    public Rigidbody rb;
    public float maxDist = 5f;

    // weapons
    public GameObject bullet;
    public Transform bulletPos;
    /// <summary>
    /// Written in Update from the right mouse button and read in FixedUpdate, carrying input
    /// between the two loops.
    /// </summary>
    private bool isShooting;
    public float bulletSpeed = 100f;
    public float timeBetweenShots = 1f;
    /// <summary>
    /// Seconds since the last shot; it grows only while alive and resets on each shot.
    /// </summary>
    private float gunTimer;

    // GFX
    private TrailRenderer[] engineTrails;
    /// <summary>
    /// Holds the time of the last trail found, used as the base length at high speed.
    /// </summary>
    private float trailLength;
    private Light[] thrustLights;
    /// <summary>
    /// Intensity of the last light found, the level that every thrust light fades back up to.
    /// </summary>
    private float tLightIntensity;
    public GameObject deathFx;
    public GameObject shipGibs;
    private ParticleSystem[] smokePS;
    private float psEmission;    


    //SFX
    private AudioSource playerAs;
    public AudioClip gunClip;
    public AudioClip engineClip;
    public AudioClip explosionClip;

    // Start is called before the first frame update
    void Start()
    {
        isDead = false;
        currentHealth = maxHealth;
        playerAs = GetComponent<AudioSource>();
        isShooting = false;
        rb = GetComponent<Rigidbody>();
        velocity = rb.velocity.magnitude;
        engineTrails = GetComponentsInChildren<TrailRenderer>();
        foreach (TrailRenderer t in engineTrails)
        {
            t.emitting = false;
            trailLength = t.time;
        }
        thrustLights = GetComponentsInChildren<Light>();
        foreach (Light l in thrustLights) // setting lights to zero to start
        {
            tLightIntensity = l.intensity;
            l.enabled = false;
        }
        smokePS = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in smokePS)
        {
            var emission = ps.emission;
            emission.enabled = false;
        }
    }


    // Update is called once per frame
    void Update()
    {
        // temp speed affected by A and D keys
        if (Input.GetKeyDown(KeyCode.A) && speed > 0)
        {
            // Each key press changes speed by one, and the checks stop A at 0 and D at 100 when
            // speed starts as a whole number.
            speed--;
        }
        if (Input.GetKeyDown(KeyCode.D) && speed < 100)
        {
            speed++;
        }
        if (isDead == false)
        {
            gunTimer += Time.deltaTime;
            CamZoom();

            // FixedUpdate turns the ship to face this direction.
            targetDir = mousePos.position - transform.position;

            if (Input.GetMouseButton(1))// 1 = right mouse button
            {
                isShooting = true;
            }
            else
            {
                isShooting = false;
            }

            // Releasing thrust switches smoke off at once; ShipEffects below turns it on only
            // while the button is held.
            if (Input.GetMouseButtonUp(0))
            {
                foreach (ParticleSystem ps in smokePS)
                {
                    var emission = ps.emission;
                    emission.enabled = false;
                }
            }
            ShipEffects();

            if (Input.GetKeyDown(KeyCode.R))
            {
                DestroyShip();
            }

        }

    }

    private void FixedUpdate()
    {
        if (isDead == false)
        {
            // Sideways speed in local space is clamped to -1..1 and scaled to a roll goal of
            // -50..50.
            float playerRoll = Mathf.Clamp(transform.InverseTransformDirection(rb.velocity).x, -1f, 1f) * 50f;
            float myRoll = Mathf.SmoothDampAngle(transform.rotation.x, playerRoll, ref velocity, rollDampen);
            transform.Rotate(0f, myRoll, 0f);

            // Set after the rotate, so the final heading comes from targetDir.
            transform.up = targetDir;

            if (Input.GetMouseButton(0))// 0 = left mouse button
            {
                // Thrust is speed*100 while the cursor is beyond maxDist and speed*30 when it is
                // near; with speed 5 that is 500 versus 150.
                if (targetDir.magnitude > maxDist)
                {
                    Vector3 forceAdd = transform.up * speed * 100f;
                    rb.AddForce(forceAdd, ForceMode.Force);
                }
                else
                {
                    Vector3 forceAdd = transform.up * speed * 30f;
                    rb.AddForce(forceAdd, ForceMode.Force);
                }
                // Started again only once the source has stopped, so engine clips don't overlap.
                if (!playerAs.isPlaying)
                {
                    playerAs.PlayOneShot(engineClip);
                }
            }

            // shooting code
            if (isShooting == true)
            {
                // The timer grows in Update but is checked only on physics steps, so shots come at
                // most once per timeBetweenShots.
                if (gunTimer > timeBetweenShots)
                {
                    PlayerAudio();
                    // The bullet spawns at the muzzle's x and y on the z = 0 plane, rotated so its
                    // up matches the ship's nose, and is then pushed with an impulse of
                    // bulletSpeed along that nose.
                    Vector3 newBulletPos = new Vector3(bulletPos.position.x, bulletPos.position.y, 0);
                    GameObject b = Instantiate(bullet, newBulletPos, Quaternion.FromToRotation(Vector3.up, transform.up));
                    Rigidbody bRb = b.GetComponent<Rigidbody>();
                    bRb.AddForce(bulletSpeed * transform.up, ForceMode.Impulse);
                    gunTimer = 0f;
                }

            }
        }
    }

    private void ShipEffects()
    {
        // Trails need both speed above 0.9 and the thrust button; otherwise their time shrinks
        // toward zero each frame, so they fade instead of stopping.
        if (rb.velocity.magnitude > 0.9f && Input.GetMouseButton(0))
        {
            foreach (TrailRenderer t in engineTrails)
            {
                t.emitting = true;
            }
        }
        else
        {
            foreach (TrailRenderer t in engineTrails)
            {
                t.time = Mathf.Lerp(t.time, 0f, Time.deltaTime * trailDelay);
            }
        }
        if (Input.GetMouseButton(0))
        {
            foreach (Light l in thrustLights)
            {
                l.enabled = true;
                l.intensity = Mathf.Lerp(l.intensity, tLightIntensity, Time.deltaTime * 10f);
            }
            foreach (ParticleSystem ps in smokePS)
            {
                var emission = ps.emission;
                emission.enabled = true;
            }
            // Above speed 10 the trail time resets to the stored length plus 0.3, undoing earlier
            // shrinking.
            if (rb.velocity.magnitude > 10.0f)
            {
                foreach (TrailRenderer t in engineTrails)
                {
                    t.time = trailLength + 0.3f;
                }
            }
        }
        else
        {
            foreach (Light l in thrustLights)
            {
                // Lights stay enabled but fade; at 60 frames per second each frame keeps about 98
                // percent of the intensity.
                l.intensity =  Mathf.Lerp(l.intensity, 0f, Time.deltaTime);
            }
            foreach (TrailRenderer t in engineTrails)
            {
                t.time = Mathf.Lerp(t.time, 0f, Time.deltaTime * trailDelay);
            }
        }
    }

    /// <summary>
    /// Any hit at terminalV or faster costs 5 health, however hard it is; with the default of 20, a
    /// crash at 19.9 does nothing.
    /// </summary>
    private void OnCollisionEnter(Collision collision) // player takes dmg if they crash at high speed
    {
        // The impact speed, not the speed left after the collision resolves.
        if (collision.relativeVelocity.magnitude >= terminalV)
        {
            DamagePlayer(5);
        }        
    }

    /// <summary>
    /// Negative damage raises health, and nothing caps it at maxHealth.
    /// </summary>
    public void DamagePlayer(int damage)
    {
        if (isDead == false)
        {
            currentHealth -= damage;
            if (currentHealth <= 0)
            {
                DestroyShip();
            }
        }
    }

    public void DestroyShip()
    {
        isDead = true;
        // Pinned at zero so health reads zero even when death came from the R key or from damage
        // that went below zero.
        currentHealth = 0;
        foreach (TrailRenderer t in engineTrails)
        {
            // Runs once, so this Lerp moves the trail time only slightly toward zero; at deltaTime
            // 0.02 the factor is 0.002.
            t.time = Mathf.Lerp(t.time, 0f, Time.deltaTime * 0.1f);
        }
        // Drag ends just above 1, since the Lerp factor is deltaTime*0.1; at deltaTime 0.02 it is
        // 1.004.
        rb.drag = Mathf.Lerp(1f, 3f, Time.deltaTime * 0.1f);
        playerAs.PlayOneShot(explosionClip);
        Instantiate(deathFx, transform.position, Quaternion.identity);
        GameObject gibs = Instantiate(shipGibs, transform.position, Quaternion.identity);
        // The list includes the gibs root itself; only parts with a Rigidbody are pushed, outward
        // from the ship's position with force 30 within radius 5.
        Transform[] gibbies = gibs.GetComponentsInChildren<Transform>();
        foreach (Transform g in gibbies)
        {
            Rigidbody gRb = g.GetComponent<Rigidbody>();
            if (gRb != null)
            {
            gRb.AddExplosionForce(30f, transform.position, 5f);
            }
        }
        // Only the first child MeshRenderer is hidden.
        GetComponentInChildren<MeshRenderer>().enabled = false;
        // Removes this component after one second, not the GameObject, so the ship object and its
        // Rigidbody stay in the scene.
        Destroy(this, 1);
    }

    // preventing player from seeing too much of level
    private void CamZoom()
    {
        // Above speed 40 the virtual camera drops to priority 9, otherwise it is 11; Cinemachine
        // shows the live camera with the highest priority, so the switch depends on the priorities
        // of other cameras.
        if (rb.velocity.magnitude > 40f)
        {
            CVC.Priority = 9;
        }
        else
        {
            CVC.Priority = 11;
        }
    }

    private void PlayerAudio()
    {
        // randomize pitch
        // The pitch stays set on the shared AudioSource, so engine and explosion clips also play
        // at this pitch.
        playerAs.pitch = Random.Range(1.5f, 1.8f);
        playerAs.PlayOneShot(gunClip);
    }
}
