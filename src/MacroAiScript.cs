/*
 * Drives an enemy ship that hunts the nearest object tagged targetTag, thrusts toward it, fires at
 * it within a range band and drops loot when it dies. Each frame Update picks the target, runs the
 * gun timer and effects, checks the distance from the player, and then stores the direction to the
 * target in targetDir. FixedUpdate reads that stored direction to point the ship and push it. The
 * ship is steered by setting transform.up, so its nose is its local up axis. Health is lowered
 * through DamageShip, and DestroyShip, reached from there or from CullingCheck, spawns loot and
 * the death effect and removes the object.
 */
using UnityEngine;

public class MacroAiScript : MonoBehaviour
{
    //Stats    
    public int maxHealth;
    public int currentHealth;
    /// <summary>
    /// Set only by DestroyShip; once true, FixedUpdate stops steering and DamageShip ignores hits.
    /// </summary>
    private bool isDead;
    /// <summary>
    /// Written in Update after TargetFinder and read in FixedUpdate; when no target is found it
    /// keeps its last value, so the ship holds its old heading.
    /// </summary>
    Vector3 targetDir; // target direction for rotation
    public float maxDist = 10f;
    public float terminalV = 20f;
    public float rollDampen = 1f; //lower dampenings = more rotation, higher dampening = lower rot
    private Transform target;
    /// <summary>
    /// Used as the ref state of SmoothDampAngle in FixedUpdate, so it is overwritten every physics
    /// step after Awake seeds it with the starting speed.
    /// </summary>
    public float velocity;
    public float speed = 5f;
    private Rigidbody rb;
    public string targetTag;
    private PlayerShip player;

    // weapons
    [Header ("Shooting")]
    public GameObject bullet;
    public Transform bulletPos;
    private bool isShooting;
    public float bulletSpeed = 100f;
    public float timeBetweenShots = 1f;
    /// <summary>
    /// Seconds since the last shot; it grows every frame in Shoot and resets to zero after a shot.
    /// </summary>
    private float gunTimer;
    public float randomFloat;

    // GFX
    [Header("GFX")]
    private TrailRenderer[]engineTrails;
    /// <summary>
    /// Overwritten for each trail, so it ends up holding the time of the last trail found, used
    /// later as the base length at high speed.
    /// </summary>
    private float trailLength;
    public float trailDelay = 1f;
    private Light []thrustLights;
    /// <summary>
    /// Overwritten for each light, so every thrust light later fades back up to the intensity of
    /// the last light found.
    /// </summary>
    private float tLightIntensity;
    public GameObject deathFx;
    private ParticleSystem[] smokePS;
    private float psEmission;    

    // targeting
    public float minRange = 5f;
    public float maxRange = 30f;

    // loot and currency
    [Header("Score Settings")]
    public GameObject loot;

    void Awake()
    {
        // Used only by CullingCheck; if no PlayerShip exists, player stays null and the ship is
        // never culled by distance.
        player = FindObjectOfType<PlayerShip>();
        isDead = false;
        currentHealth = maxHealth;
        isShooting = false;
        rb = GetComponent<Rigidbody>();
        velocity = rb.velocity.magnitude;
        engineTrails = GetComponentsInChildren<TrailRenderer>();
        foreach (TrailRenderer t in engineTrails)
        {
            // Trails start off and are switched on by GFX once the ship moves faster than 0.9.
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
        // TargetFinder must run first so that Shoot and the targetDir update below use this
        // frame's target.
        TargetFinder();
        Shoot();
        GFX();
        // CullingCheck may call DestroyShip, but Destroy takes effect at the end of the frame, so
        // the targetDir update below still runs.
        CullingCheck();

        if (target != null)
        {
            targetDir = target.position - transform.position;
        }
    }

    private void TargetFinder()
    {
        GameObject[] targetObjects = GameObject.FindGameObjectsWithTag(targetTag);
        // Cleared first so a target that has vanished is not kept; with no tagged objects, target
        // stays null.
        target = null;
        float minDist = float.MaxValue;
        for (int i = 0; i < targetObjects.Length; i++)
        {
            // Squared distances keep the same order as real distances without a square root.
            float dist = (targetObjects[i].transform.position - transform.position).sqrMagnitude;
            // Strict less-than keeps the first of equally distant objects; for squared distances
            // 25, 9, 9 the second object wins.
            if (dist < minDist)
            {
                target = targetObjects[i].transform;
                minDist = dist;
            }
        }
        // The first child MeshRenderer is shown only while a target exists, so the ship is hidden
        // when it has nothing to chase.
        if (target != null)
        {
            GetComponentInChildren<MeshRenderer>().enabled = true;
        }
        else
        {
            GetComponentInChildren<MeshRenderer>().enabled = false;
        }
    }

    private void FixedUpdate()
    {
        if (isDead == false)
        {
            // Sideways speed in local space is clamped to -1..1 and scaled to a roll goal of
            // -50..50; a local x speed of 0.4 gives 20.
            float shipRoll = Mathf.Clamp(transform.InverseTransformDirection(rb.velocity).x, -1f, 1f) * 50f;
            float myRoll = Mathf.SmoothDampAngle(transform.rotation.x, shipRoll, ref velocity, rollDampen);
            transform.Rotate(0f, myRoll, 0f);
            // Set after the rotate, so the final heading comes from targetDir.
            transform.up = targetDir;

            // Beyond maxDist the push is speed*10, otherwise speed*3; with speed 5 that is 50
            // versus 15 each physics step.
            if (targetDir.magnitude > maxDist)
            {
                Vector3 forceAdd = transform.up * speed * 10f;
                rb.AddForce(forceAdd, ForceMode.Force);
            }
            else
            {
                Vector3 forceAdd = transform.up * speed * 3f;
                rb.AddForce(forceAdd, ForceMode.Force);
            }

            // shooting code
            if (isShooting == true)
            {
                if (gunTimer > timeBetweenShots)
                {
                    Vector3 newBulletPos = new Vector3(bulletPos.position.x, bulletPos.position.y, 0);
                    GameObject b = Instantiate(bullet, newBulletPos, Quaternion.identity);
                    Rigidbody bRb = b.GetComponent<Rigidbody>();
                    bRb.AddForce(bulletSpeed * transform.up, ForceMode.Impulse);
                    gunTimer = 0f;
                }
            }
        }
        
    }

    /// <summary>
    /// Fires only while the target is strictly between minRange and maxRange and more than
    /// timeBetweenShots seconds have passed; with the defaults a target at distance 12 is fired on,
    /// but one at exactly 5 or 30 is not.
    /// </summary>
    private void Shoot()
    {
        // The timer runs even with no target, so the first shot after a target appears can go off
        // at once.
        gunTimer += Time.deltaTime;
        if (target != null)
        {
            if ((target.position - transform.position).magnitude > minRange)
            {
                if ((target.position - transform.position).magnitude < maxRange)
                {
                    if (gunTimer > timeBetweenShots)
                    {
                        GameObject b = Instantiate(bullet, bulletPos.position, Quaternion.identity);
                        Rigidbody bRb = b.GetComponent<Rigidbody>();
                        // The impulse is bulletSpeed toward the target at any range; randomFloat
                        // shifts x and y of the aim by the same amount.
                        bRb.AddForce(bulletSpeed * (target.position - transform.position + new Vector3(randomFloat, randomFloat, 0)).normalized, ForceMode.Impulse);
                        // Bullets still alive are removed after five seconds.
                        Destroy(b, 5.0f);
                        gunTimer = 0f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Drives trails, thrust lights and smoke from the rigidbody's speed each frame; each Lerp
    /// moves a value a fraction of the remaining gap per frame, so the changes ease out.
    /// </summary>
    void GFX()
    {
        if (rb.velocity.magnitude > 0.9f)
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
                // Below 0.9 the trails are not switched off; their time shrinks toward zero, so
                // they fade.
                t.time = Mathf.Lerp(t.time, 0f, Time.deltaTime * trailDelay);
            }
        }
        if (rb.velocity.magnitude > 1f)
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
            // Above 10 the trail time is set to the stored length plus 0.3, restoring any length
            // lost while slow.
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
                l.intensity = Mathf.Lerp(l.intensity, 0f, Time.deltaTime);
            }
            foreach (TrailRenderer t in engineTrails)
            {
                t.time = Mathf.Lerp(t.time, 0f, Time.deltaTime * trailDelay);
            }
        }
        // Runs after the block above, so smoke is on between speeds 1 and 5 and is switched off
        // again in the same frame above 5.
        if (rb.velocity.magnitude > 5.0f) // don't show smoke vfx at higher speed
        {
            foreach (ParticleSystem ps in smokePS)
            {
                var emission = ps.emission;
                emission.enabled = false;
            }
        }
    }

    /// <summary>
    /// Negative damage raises health, and nothing caps it at maxHealth.
    /// </summary>
    public void DamageShip(int damage)
    {
        // Once DestroyShip sets isDead, further damage is ignored.
        if (isDead == false)
        {
            currentHealth -= damage;
            if (currentHealth <= 0)
            {
                DestroyShip();
            }
        }
    }

    private void CullingCheck()
    {
        if (player != null)
        {
            // Beyond 1000 units from the player the ship destroys itself, which also spawns loot.
            if ((player.transform.position - transform.position).magnitude > 1000f)
            {
                DestroyShip();
            }
        }
    }

    public void DestroyShip()
    {
        isDead = true;
        // spawn loot
        GameObject money = Instantiate(loot, transform.position, Quaternion.identity);
        money.transform.parent = null;
        // spawn death vfx
        GameObject m = Instantiate(deathFx, transform);
        m.transform.parent = null;
        Destroy(gameObject);
    }
}
