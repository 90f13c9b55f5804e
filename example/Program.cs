// Plays the host's part: builds the game's scene in code, then plays a scripted session on it and
// prints what a player would see.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

// scene 1
Transform cursor = Scene.Cursor();
PlayerShip player = Scene.Player(cursor);
Transform playerShip = player.transform;
// Report prints the scene-1 line while this stays null; scene 2 assigns it, and from then on
// Report prints only the test ship.
PlayerTestScript testShip = null;
Transform testShipBody = null;
List<GameObject> seen = new List<GameObject>();
// With the player at the origin, the near enemy sits about 21.2 units away (the square root of 15²
// + 15²) and the far one 1200.
MacroAiScript nearEnemy = Scene.Enemy("Near Enemy", new Vector3(15f, 15f, 0f));
MacroAiScript farEnemy = Scene.Enemy("Far Enemy", new Vector3(1200f, 0f, 0f));
TMP_Text creditsText = Scene.Object("Credits").AddComponent<TMP_Text>();
ScoreManager score = creditsText.gameObject.AddComponent<ScoreManager>();
// Fields set here are in place before any Awake or Start, because those run only inside
// Host.RunFrames, which the first Play call reaches.
score.scoreText = creditsText;
TMP_Text velocityText = Scene.Object("Velocity").AddComponent<TMP_Text>();
velocityText.gameObject.AddComponent<VelocityUi>().ps = player;
Scene.Object("Music of scene 1").AddComponent<MusicManager>();
NextLevelScript nextLevel = Scene.Object("Next Level").AddComponent<NextLevelScript>();
nextLevel.player = playerShip;
nextLevel.triggerObject = Scene.Prefab("Level Trigger");
nextLevel.cdMax = 3f;

Event("scene 1 built, the far enemy 1200 units from the player");
// This snapshot of the built scene makes the first frame's Changes list only what the scripts
// themselves create.
seen = Host.Objects.ToList();
Play(0.02f);
Event("space pressed before the countdown ends");
// A key press stays down until the end of the next frame, when Host.RunFrames clears input edges,
// so one Play(0.02f) sees it exactly once.
Input.PressKey(KeyCode.Space);
Play(0.02f);
Event("mouse to the right of the ship, left button held: thrust");
// The camera has 1920 by 1080 pixels and orthographic size 5, so one pixel is 10/1080 units; x
// 1600 lies 640 pixels, or about 5.93 units, right of the camera's centre, at its height.
Input.mousePosition = new Vector3(1600f, 540f, 0f);
Input.SetMouseButton(0, true);
Play(3f);
Event("key D pressed three times");
for (int i = 0; i < 3; i++)
{
    Input.PressKey(KeyCode.D);
    Play(0.02f);
}
Console.WriteLine($"  speed {player.speed}");
Event("left button released, right button held: fire");
Input.SetMouseButton(0, false);
Input.SetMouseButton(1, true);
Play(2f);
Input.SetMouseButton(1, false);
Event($"crash into a wall reported at {player.rb.velocity.magnitude:F1} units/s, the wall stops the ship");
// The impact is read before the velocity is zeroed; no collisions are detected, so the crash
// reaches every script on the player through SendMessage.
Vector3 impact = player.rb.velocity;
player.rb.velocity = new Vector3();
player.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = impact });
Report();
Event("near enemy damaged to death, its loot credited");
// Two hits of 6 add to 12 against the maxHealth of 10 set in Scene.Enemy; the Report between them
// shows the state after the first.
nearEnemy.DamageShip(6);
Report();
nearEnemy.DamageShip(6);
score.UpdateCredits(25);
// A Destroy with no delay called outside a frame is due at the current time and applied at the end
// of the next frame, so this frame lets Changes print what these calls removed or spawned.
Play(0.02f);
Event("space pressed after the countdown");
Input.PressKey(KeyCode.Space);
Play(0.02f);
Event("key R pressed: self-destruct");
Input.PressKey(KeyCode.R);
Play(0.1f);
// Gib clones are children of the spawned Gibs object, and Host.Objects lists children too, so each
// gib's speed is printed.
Console.WriteLine($"  gib speeds: {string.Join(", ", Host.Objects.Where(g => g.name == "Gib").Select(g => g.GetComponent<Rigidbody>().velocity.magnitude.ToString("F2")))}");
Play(1.4f);
Report();

// scene 2
Event("scene 2 loaded");
// Every root object not passed to DontDestroyOnLoad is removed with its children; no frame runs
// here, so Changes is called directly.
Host.LoadScene();
Changes("removed", seen.Except(Host.Objects));
Transform testCursor = Scene.Cursor();
testShip = Scene.Hull("Test Ship", new Vector3()).AddComponent<PlayerTestScript>();
testShip.maxHealth = 10;
testShip.mousePos = testCursor;
testShipBody = testShip.transform;
Scene.Object("Music of scene 2").AddComponent<MusicManager>();
seen = Host.Objects.ToList();
Play(0.02f);
// One frame has run Awake and Start of the new MusicManager, so this lists the music objects still
// in the scene.
Console.WriteLine($"  music left: {string.Join(", ", Host.Objects.Where(g => g.GetComponent<MusicManager>() != null).Select(g => g.name))}");
Event("test ship: mouse above, left button held");
Input.mousePosition = new Vector3(960f, 1000f, 0f);
Input.SetMouseButton(0, true);
Play(2f);
Event("test ship damaged to death");
testShip.DamagePlayer(10);
Play(1.1f);
Report();

// Runs frames, printing what spawned and what was removed, and a report about once a second.
void Play(float seconds)
{
    // The frame count is Round(seconds / 0.02), which absorbs float error in the division:
    // Play(1.4f) runs 70 frames and Play(0.02f) exactly one.
    for (int frame = 0; frame < Mathf.Round(seconds / Host.FrameTime); frame++)
    {
        Host.RunFrames(1);
        Changes("spawned", Host.Objects.Except(seen));
        Changes("removed", seen.Except(Host.Objects));
        // The snapshot moves on each frame, so an object is reported once when it appears and once
        // when it goes.
        seen = Host.Objects.ToList();
        // Host.time is summed from 0.02 steps, so it is rounded back to a frame count; a report
        // comes on every 50th frame, for example frame 100 at t=2.00.
        if (Mathf.Round(Host.time / Host.FrameTime) % 50 == 0)
        {
            Report();
        }
    }
}

void Changes(string what, IEnumerable<GameObject> objects)
{
    // a spawned object's children are part of it
    string names = string.Join(", ", objects.Where(g => g.transform.parent is null).Select(g => g.name));
    if (names != "")
    {
        Console.WriteLine($"  t={Host.time:F2} {what}: {names}");
    }
}

void Report()
{
    // The is null test checks the reference only, so after the test ship's script is destroyed
    // this still takes the second branch, where the overloaded == prints it as removed.
    if (testShip is null)
    {
        // The played list keeps every clip played so far, so the counts are totals since the
        // start, grouped by clip name.
        AudioSource sounds = playerShip.GetComponent<AudioSource>();
        Console.WriteLine($"t={Host.time:F2} player at {playerShip.position} nose {playerShip.up} health {player.currentHealth}"
            + $" | {velocityText.text} | {creditsText.text} | camera priority {player.CVC.Priority} | cursor at {cursor.position}, hidden {!Cursor.visible}"
            + $"\n    {Effects(playerShip)} | sounds: {string.Join(", ", sounds.played.GroupBy(p => p.clip.name).Select(g => $"{g.Key} x{g.Count()}"))} at pitch {sounds.pitch:F2}"
            + $" | player script {(player == null ? "removed" : "present")} | bullets in the scene {Host.Objects.Count(g => g.name.EndsWith("Bullet"))}"
            + $"\n    near enemy {Enemy(nearEnemy)} | far enemy {Enemy(farEnemy)}");
    }
    else
    {
        Console.WriteLine($"t={Host.time:F2} test ship {testShipBody.position} nose {testShipBody.up} health {testShip.currentHealth}"
            + $" | mesh shown {testShipBody.GetComponentInChildren<MeshRenderer>().enabled} | cursor hidden {!Cursor.visible}"
            + $" | test script {(testShip == null ? "removed" : "present")}");
    }
}

// The overloaded == is true for a destroyed enemy, so its components are not read then.
string Enemy(MacroAiScript enemy) =>
    enemy == null ? "removed" : $"at {enemy.transform.position} health {enemy.currentHealth} mesh shown {enemy.GetComponentInChildren<MeshRenderer>().enabled}, {Effects(enemy.transform)}";

// Each lookup takes the first match in the ship's tree, depth first, which for a Scene.Hull ship
// is its own Trail, Light or Smoke child.
string Effects(Transform ship) =>
    $"trail {ship.GetComponentInChildren<TrailRenderer>().emitting}, light {ship.GetComponentInChildren<Light>().enabled}, smoke {ship.GetComponentInChildren<ParticleSystem>().emission.enabled}";

void Event(string text) => Console.WriteLine($"== t={Host.time:F2} {text}");
