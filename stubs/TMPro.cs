// Stand-in for TextMeshPro, not TextMeshPro: a text component that only holds its string; nothing is
// drawn.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; }
    }
}
