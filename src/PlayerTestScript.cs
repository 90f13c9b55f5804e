/*
 * Steers a ship toward the mouse with health and a self-destruct key, but without weapons or
 * effects.
 */
using Cinemachine;
using UnityEngine;

public class PlayerTestScript : MonoBehaviour
{
    //Stats
    [Header("Health")]
    public int maxHealth;
    public int currentHealth;
    /// <summary>
    /// Once true, input, steering and damage are all ignored.
    /// </summary>
    private bool isDead;

    //movement
    public CinemachineVirtualCamera CVC;
    Vector3 targetDir; // target direction for rotation
    public float terminalV = 20f;
    public Transform mousePos;
    public float speed = 5f;
    public Rigidbody rb;

    // Start is called before the first frame update
    void Start()
    {
        isDead = false;
        currentHealth = maxHealth;
        rb = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isDead == false)
        {

            targetDir = mousePos.position - transform.position;
            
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
            // The nose is the local up axis; thrust below pushes along it at speed*10, which is 50
            // with the default speed.
            transform.up = targetDir;

            if (Input.GetMouseButton(0))// 0 = left mouse button
            {
                Vector3 forceAdd = transform.up * speed * 10f;
                rb.AddForce(forceAdd, ForceMode.Force);
            }
        }
    }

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
        currentHealth = 0;
        // Drag ends just above 1, since the Lerp factor is deltaTime*0.1.
        rb.drag = Mathf.Lerp(1f, 3f, Time.deltaTime * 0.1f);
        GetComponentInChildren<MeshRenderer>().enabled = false;
        // Removes only this component after one second; the object itself stays in the scene.
        Destroy(this, 1);
    }

    // preventing player from seeing too much of level
    private void CamZoom()
    {
        // Above speed 40 the camera drops to priority 9, below the 11 it uses otherwise.
        if (rb.velocity.magnitude > 40f)
        {
            CVC.Priority = 9;
        }
        else
        {
            CVC.Priority = 11;
        }
    }
}
