using TMPro;
using UnityEngine;

public class VelocityUi : MonoBehaviour
{
    private TMP_Text velText;
    public PlayerShip ps;

    private int velInt;
    // Start is called before the first frame update
    void Start()
    {
        velText = GetComponent<TMP_Text>();
    }

    // Update is called once per frame
    void Update()
    {
        // Rounded down, so a speed of 9.9 displays as 9.
        velInt = Mathf.FloorToInt(ps.rb.velocity.magnitude);
        // ps must be assigned; its rb is read every frame.
        velText.text = "Current Velocity: " + velInt.ToString();
    }
}
