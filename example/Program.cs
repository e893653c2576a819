// The start of the example: does Unity's part for the game's scripts on the stand-in engine. It
// lays out a level scene as its scene asset would, runs the boot scene, clicks the plug, raises
// the contacts that the physics engine would, and prints what the game's classes do.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Read by LayoutLevel when the level scene is built, so it must be set before that scene
    /// loads: true puts a wall at x 7 between the enemy and the player.
    /// </summary>
    static bool b_WithWall;
    static GameObject Fire;
    static GameObject Plug;
    static GameObject Enemy;
    static GameObject Player;
    /// <summary>
    /// Cleared at the start of each LayoutLevel, so the second play holds only its own twenty
    /// particles.
    /// </summary>
    static List<GameObject> List_Water = new List<GameObject>();
    /// <summary>
    /// Null while a level runs; the OnGameOver handler added in StartLevel stores the outcome, and
    /// StepUntil waits on HasValue.
    /// </summary>
    static bool? Result;
    /// <summary>
    /// Makes Step raise the enemy's contact once per play; StartLevel clears it.
    /// </summary>
    static bool b_Touching;

    public static void Main()
    {
        SceneManager.RegisterScene("Boot", () => new GameObject("Game").AddComponent<GameLauncher>());
        // The level index comes from GameData, so the level scene's name is known and can be
        // registered before the boot scene loads it.
        LevelConfig config = LevelSetting.Instance.GetLevelConfig(GameData.GetLevelIndex());
        SceneManager.RegisterScene(config.SceneName, LayoutLevel);

        Console.WriteLine("== Play 1: pull the plug, the water puts the fire out ==");
        b_WithWall = true;
        SceneManager.LoadScene("Boot");
        // The boot's first frame opens the Preloading window, which loads the level in the next.
        Engine.RunFrame();
        StartLevel();
        // Stands in for the player's click, which Unity would deliver as OnMouseDown.
        Plug.SendMessage("OnMouseDown");
        // The plug slides out 5 units at 10 units per second, so it needs half a second of game
        // time.
        Step(30);
        // The water falls through the opening into the fire: each particle enters its trigger.
        foreach (GameObject water in List_Water)
        {
            // Both sides of each contact get the call, each with the other's collider, as the
            // physics engine would deliver it.
            Fire.SendMessage("OnTriggerEnter2D", water.GetComponent<Collider2D>());
            water.SendMessage("OnTriggerEnter2D", Fire.GetComponent<Collider2D>());
            Step(1);
            // Once the fire object is deactivated, no more particles are sent.
            if (!Fire.activeSelf)
            {
                Print("the fire is out");
                break;
            }
        }
        Animator animator = Player.GetComponent<Animator>();
        // PlayerController._Run sets this bool when its run starts.
        StepUntil(() => animator.GetBool("run"));
        Print("the player runs");
        Animation door = GameManager.Instance.GetLevelObjTransform("Door").GetComponent<Animation>();
        StepUntil(() => door.isPlaying);
        Print("the door opens");
        StepUntil(() => Result.HasValue);

        Console.WriteLine("== Play 2: no wall, the enemy reaches the player ==");
        b_WithWall = false;
        // Loads the level scene directly, without the boot scene; b_WithWall is cleared first so
        // the new layout has no wall.
        GameManager.SetConfigToLoadScene(config);
        StartLevel();
        StepUntil(() => Result.HasValue);
    }

    static void StartLevel()
    {
        Result = null;
        b_Touching = false;
        // Two frames run before GameManager.Instance is read.
        Step(2);
        Print("gravity " + Physics2D.gravity);
        // Each play builds a new GameManager, so the handlers are added again on the new instance.
        GameManager.Instance.OnPlugMove += () => Print("plug sequence " + GameManager.Instance.GetPlugSequence());
        GameManager.Instance.OnGameOver += win => Result = win;
        GameManager.Instance.OnGameOver += win => Print("game over: " + (win ? "win" : "loss"));
        // Waits until the player's walk ends or the game is over, whichever comes first.
        StepUntil(() => !PlayerController.Instance.IsMoveToPoint || Result.HasValue);
        Print("player at " + Player.transform.position);
    }

    /// <summary>
    /// Runs frames and does the physics engine's part: the enemy moves by its velocity and
    /// touches the player when their boxes meet.
    /// </summary>
    static void Step(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.RunFrame();
            Rigidbody2D body = Enemy.GetComponent<Rigidbody2D>();
            // The enemy moves by its velocity each frame; for example, velocity (-2, 0) at a
            // deltaTime of 0.02 moves it 0.04 to the left.
            Enemy.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            // Only x is compared: both boxes are 1 wide, so centres less than 1 apart (0.5 + 0.5)
            // mean the boxes overlap.
            if (!b_Touching && Math.Abs(Enemy.transform.position.x - Player.transform.position.x) < 1f)
            {
                b_Touching = true;
                Print("the enemy touches the player");
                // The contact gives the player's collider and a leftward normal.
                Enemy.SendMessage("OnCollisionEnter2D", new Collision2D(Player.GetComponent<Collider2D>(), Vector2.left));
            }
        }
    }

    static void StepUntil(Func<bool> done)
    {
        // Capped at 1000 frames, so a condition that never comes true ends the wait instead of
        // hanging.
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Step(1);
        }
    }

    static void Print(string text)
    {
        // The time is padded to five characters with two decimals, so 1.5 prints as "[ 1.50s]".
        Console.WriteLine(string.Format("[{0,5:0.00}s] {1}", Time.time, text));
    }

    #region the level scene's layout
    static GameObject Add(string name, Transform parent, float x, float y)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(parent);
        // Set after the parent, so x and y are world coordinates; the position setter turns them
        // into local values.
        obj.transform.position = new Vector3(x, y);
        return obj;
    }

    static void LayoutLevel()
    {
        Transform stage = new GameObject("Stage").transform;
        Add("PlayerSpawnPoint", stage, -6, 0);
        Add("PlayerStartPoint", stage, -3, 0);
        Add("CameraPoint", stage, 0, 0);
        Add("PlayerEndPoint", stage, 6, 0);
        Add("Door", stage, 5, 0).AddComponent<Animation>();

        Fire = Add("Fire", stage, 0, -4);
        Fire.tag = "Hot";
        Fire.AddComponent<BoxCollider2D>().isTrigger = true;
        Engine.SetField(Fire.AddComponent<FireUnit>(), "IsKey", true);

        Plug = Add("Plug", stage, 0, -2);
        Plug.tag = "Plug";
        Plug.AddComponent<BoxCollider2D>().size = new Vector2(3, 0.3f);
        Engine.SetField(Plug.AddComponent<PlugUnit>(), "m_Index", 1);

        List_Water.Clear();
        for (int i = 0; i < 20; i++)
        {
            // i % 5 gives the column and i / 5 the row: 5 columns by 4 rows, 0.5 apart. For
            // example, i = 7 lands at x 0, y -1.
            GameObject water = Add("Water", stage, -1 + i % 5 * 0.5f, -1.5f + i / 5 * 0.5f);
            water.layer = LayerMask.NameToLayer("Water");
            Rigidbody2D body = water.AddComponent<Rigidbody2D>();
            CircleCollider2D collider = water.AddComponent<CircleCollider2D>();
            collider.radius = 0.2f;
            FluidUnit unit = water.AddComponent<FluidUnit>();
            // These private serialized fields are filled as the scene asset would fill them.
            Engine.SetField(unit, "m_CurrentState", FluidUnit.State.Water);
            Engine.SetField(unit, "m_Rigidbody", body);
            Engine.SetField(unit, "m_Collider", collider);
            List_Water.Add(water);
        }

        if (b_WithWall)
        {
            GameObject wall = Add("Wall", stage, 7, 0);
            wall.layer = LayerMask.NameToLayer("LevelObstacle");
            wall.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 4);
        }

        Enemy = Add("Enemy", stage, 10, 0);
        Enemy.tag = "Enemy";
        Enemy.layer = LayerMask.NameToLayer("Character");
        Enemy.AddComponent<Rigidbody2D>().gravityScale = 0;
        Enemy.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
        Enemy.AddComponent<Animator>();
        // The Spine child is placed at the enemy's own world position (10, 0).
        Add("Spine", Enemy.transform, 10, 0).AddComponent<Spine.Unity.SkeletonAnimator>();
        Enemy.AddComponent<EnemyCommonUnit>();

        // The player is not under the stage, so it is not one of the level roots handed to the
        // GameManager.
        Player = new GameObject("Player");
        Player.tag = "Player";
        Player.layer = LayerMask.NameToLayer("Character");
        Player.AddComponent<Rigidbody2D>();
        Player.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
        Player.AddComponent<Animator>();
        Player.AddComponent<PlayerController>();

        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>().MotionState = CameraController.EState.Lerp;

        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        // The stage is the only level root the manager gets.
        Engine.SetField(manager, "m_LevelRoot", new[] { stage.gameObject });
        manager.OnGameStart += () => Print("camera in place, the game starts");
    }
    #endregion
}
