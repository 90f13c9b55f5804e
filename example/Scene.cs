using System.Reflection;
using Cinemachine;
using UnityEngine;

/// <summary>
/// Builds the game's objects in code as the scene file would hold them, every public field that the
/// scripts read set before the first frame.
/// </summary>
public static class Scene
{
    public static GameObject Object(string name, Transform parent = null, Vector3 localPosition = default)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.localPosition = localPosition;
        return g;
    }

    // Prefabs are plain objects outside the scene; a bullet carries a Rigidbody.
    public static GameObject Prefab(string name, bool body = false)
    {
        GameObject g = Object(name);
        if (body)
        {
            g.AddComponent<Rigidbody>();
        }
        return Host.Prefab(g);
    }

    public static Transform Cursor()
    {
        Camera camera = Object("Main Camera", null, new Vector3(0f, 0f, -10f)).AddComponent<Camera>();
        MousePos2D cursor = Object("Cursor").AddComponent<MousePos2D>();
        // a [SerializeField] private field, set as a scene file would
        typeof(MousePos2D).GetField("mainCamera", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(cursor, camera);
        return cursor.transform;
    }

    // What every ship carries: a Rigidbody, a mesh, an engine trail, a thrust light and smoke.
    public static GameObject Hull(string name, Vector3 position)
    {
        GameObject ship = Object(name, null, position);
        ship.AddComponent<Rigidbody>();
        Object("Mesh", ship.transform).AddComponent<MeshRenderer>();
        Object("Trail", ship.transform).AddComponent<TrailRenderer>();
        Object("Light", ship.transform).AddComponent<Light>();
        Object("Smoke", ship.transform).AddComponent<ParticleSystem>();
        return ship;
    }

    public static PlayerShip Player(Transform cursor)
    {
        GameObject ship = Hull("Player", new Vector3());
        ship.tag = "Player";
        ship.AddComponent<AudioSource>();
        GameObject gibs = Object("Gibs");
        Object("Gib", gibs.transform, new Vector3(-1f, 0f, 0f)).AddComponent<Rigidbody>();
        Object("Gib", gibs.transform, new Vector3(1f, 0f, 0f)).AddComponent<Rigidbody>();
        PlayerShip player = ship.AddComponent<PlayerShip>();
        player.maxHealth = 20;
        player.mousePos = cursor;
        player.bullet = Prefab("Bullet", true);
        player.bulletPos = Object("BulletPos", ship.transform, new Vector3(0f, 1.5f, 0f)).transform;
        player.deathFx = Prefab("DeathFx");
        player.shipGibs = Host.Prefab(gibs);
        player.CVC = Object("Ship Camera").AddComponent<CinemachineVirtualCamera>();
        player.gunClip = new AudioClip { name = "gun" };
        player.engineClip = new AudioClip { name = "engine", length = 1f };
        player.explosionClip = new AudioClip { name = "explosion" };
        return player;
    }

    public static MacroAiScript Enemy(string name, Vector3 position)
    {
        GameObject ship = Hull(name, position);
        MacroAiScript enemy = ship.AddComponent<MacroAiScript>();
        enemy.targetTag = "Player";
        enemy.maxHealth = 10;
        enemy.bullet = Prefab("Enemy Bullet", true);
        enemy.bulletPos = Object("BulletPos", ship.transform, new Vector3(0f, 1.5f, 0f)).transform;
        enemy.loot = Prefab("Loot");
        enemy.deathFx = Prefab("DeathFx");
        return enemy;
    }
}
