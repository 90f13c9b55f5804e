using UnityEngine;

/// <summary>
/// Moves this object to the mouse position on the z = 0 plane and hides the system cursor.
/// </summary>
public class MousePos2D : MonoBehaviour
{
    [SerializeField] private Camera mainCamera;
    Vector3 mouseTarget;

    // Start is called before the first frame update
    void Start()
    {
        Cursor.visible = false;
    }

    // Update is called once per frame
    void Update()
    {
        // With a perspective camera, z = 0 from mousePosition gives the camera's own position, so
        // this suits an orthographic camera.
        mouseTarget = mainCamera.ScreenToWorldPoint(Input.mousePosition);
        mouseTarget.z = 0f;
        transform.position = mouseTarget;
    }
}
