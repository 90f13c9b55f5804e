using UnityEngine;

/// <summary>
/// Once the countdown reaches zero, a space press spawns triggerObject 50 units above the player.
/// </summary>
public class NextLevelScript : MonoBehaviour
{
    private float countDown;
    public float cdMax = 10;
    public float cdClamped;
    public GameObject triggerObject;

    public Transform player;
    // Start is called before the first frame update
    void Start()
    {
        countDown = cdMax;
    }

    // Update is called once per frame
    void Update()
    {
        countDown -= Time.deltaTime;
        // Rounded and clamped to 0..cdMax; a countdown of 0.4 rounds to 0 and already allows the
        // spawn.
        cdClamped = Mathf.Round(Mathf.Clamp(countDown, 0, cdMax));
        if (Input.GetKeyDown("space")) // for testing
        {
            StartSequence();
            Debug.Log("Sequence started");
        }
    }

    private void StartSequence()
    {
        // Before the countdown ends, pressing space does nothing; each press after it spawns
        // another triggerObject.
        if (cdClamped <= 0)
        {
            Instantiate(triggerObject, player.position + Vector3.up * 50.0f, Quaternion.identity);
        }
    }
}
