using TMPro;
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    public TMP_Text scoreText;
    public int creditsHeld;
    // Start is called before the first frame update
    void Start()
    {
        // display 0 if no stored credit count text
        if (creditsHeld >= 0)
        {
            scoreText.text = "credits: " + creditsHeld.ToString();
        }
        else { scoreText.text = 0.ToString(); }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateCredits(int creds)
    {
        // Negative amounts are accepted and can drive the count below zero.
        creditsHeld += creds;
        scoreText.text = "credits: " + creditsHeld.ToString();
    }
}
