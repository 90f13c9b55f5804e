using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's scene is one static world: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene and builds its objects with the example's Scene.
/// </summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        Host.Reset();
    }

    // Moves the mouse over a world point of the example's camera (108 pixels a unit).
    protected static void MouseAt(float x, float y) => Input.mousePosition = new Vector3(960f + 108f * x, 540f + 108f * y, 0f);

    protected static GameObject[] Named(string name) => Host.Objects.Where(g => g.name == name).ToArray();

    protected static void Press(KeyCode key)
    {
        Input.PressKey(key);
        Host.RunFrames(1);
    }
}
