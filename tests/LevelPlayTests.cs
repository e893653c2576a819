/*
 * Plays whole level scenes built by Level.Load through the engine's frame loop, listening to
 * GameManager events to see when and how a game ends. Inputs reach the units as SendMessage calls
 * (mouse down, trigger, collision), and RunUntil or RunFrames then advances time until the effect
 * shows. The tests cover gravity, the walk from the spawn point to the start point, the camera's
 * moves and follow rule, stage changes through doors, plug order and locking, fire and hazard
 * losses, the fluid spawner's layout and gizmos, and the hint sequence.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelPlayTests : EngineTest
{
    /// <summary>
    /// Each stage made by Level.Load has a child named Door carrying an Animation; a playing door
    /// shows that the stage was cleared.
    /// </summary>
    static Animation Door(int i) => Level.Stages[i].transform.Find("Door").GetComponent<Animation>();

    [Fact]
    public void Play()
    {
        GameObject fire = null, plug = null, water = null;
        Level.Load(1, s =>
        {
            fire = Level.Add("Fire", s, 0, -4);
            Engine.SetField(fire.AddComponent<FireUnit>(), "IsKey", true);
            plug = Level.Add("Plug", s, 0, -2);
            Engine.SetField(plug.AddComponent<PlugUnit>(), "m_Index", 3);
            water = Level.Add("Water", s, 0, -1);
            water.layer = LayerMask.NameToLayer("Water");
            water.AddComponent<Rigidbody2D>();
            water.AddComponent<CircleCollider2D>();
        }, true);
        var gm = GameManager.Instance;
        var p = Level.Player;
        var anim = p.GetComponent<Animator>();
        // Low gravity is 9.81 / 6 = 1.635, pointing down.
        Assert.Equal(-1.635f, Physics2D.gravity.y, 3);
        // The camera starts at the stage's CameraPoint, x = 0, with z = -10.
        Assert.Equal(new Vector3(0, 0, -10), Camera.main.transform.position);
        // The player is placed at PlayerSpawnPoint (-6) and then walks on its own to
        // PlayerStartPoint (-3).
        Assert.InRange(p.transform.position.x, -6, -5.9f);
        Assert.True(Engine.RunUntil(() => !p.IsMoveToPoint, 200));
        Assert.Equal(-3f, p.transform.position.x, 3);

        int moves = 0, overs = 0;
        bool? won = null;
        gm.OnPlugMove += () => moves++;
        gm.OnGameOver += w => { won = w; overs++; };
        plug.SendMessage("OnMouseDown");
        // The plug's m_Index of 3 is written to the sequence followed by a semicolon, and
        // OnPlugMove fires once.
        Assert.Equal("3;", gm.GetPlugSequence());
        Assert.Equal(1, moves);

        var c = water.GetComponent<Collider2D>();
        // Fourteen water hits leave the key fire burning and the player still standing.
        for (int i = 0; i < 14; i++) fire.SendMessage("OnTriggerEnter2D", c);
        Assert.False(anim.GetBool("run"));
        // The fifteenth hit puts the fire out, and as it was the key the player starts running.
        fire.SendMessage("OnTriggerEnter2D", c);
        Assert.False(fire.activeSelf);
        Assert.True(anim.GetBool("run"));
        Assert.True(Engine.RunUntil(() => Door(0).isPlaying, 200));
        Assert.True(anim.GetTrigger("win"));
        gm.CheckLevelTarget(); // ignored: the game is over
        Assert.True(Engine.RunUntil(() => won != null, 500));
        Assert.True(won);
        // The player stops at the stage's PlayerEndPoint, x = 6.
        Assert.Equal(6f, p.transform.position.x, 3);
        Engine.RunFrames(50);
        // After 50 more frames OnGameOver has still fired only once, so the extra CheckLevelTarget
        // had no effect.
        Assert.Equal(1, overs);
    }

    [Fact]
    public void Stages()
    {
        Level.Load(1, null, true);
        Level.Load(2);
        // A second load without low gravity brings gravity back to -9.81, so each load sets it
        // again.
        Assert.Equal(-9.81f, Physics2D.gravity.y, 3);
        var gm = GameManager.Instance;
        var p = Level.Player;
        bool? won = null;
        gm.OnGameOver += w => won = w;
        Engine.RunUntil(() => !p.IsMoveToPoint, 200);
        gm.CheckLevelTarget();
        // Clearing a stage that is not the last one moves on to the next index and opens the
        // cleared stage's door, and it does not end the game.
        Assert.True(Engine.RunUntil(() => gm.NowLevelIndex == 1, 300));
        Assert.True(Door(0).isPlaying);
        Assert.True(Engine.RunUntil(() => !p.IsMoveToPoint, 500));
        // The player walks on to stage 1's PlayerStartPoint, 20 * 1 - 3 = 17.
        Assert.Equal(17f, p.transform.position.x, 3);
        // The camera heads for stage 1's CameraPoint at x = 20, so it is past 10 by the time the
        // player has arrived.
        Assert.True(Camera.main.transform.position.x > 10);
        Assert.Null(won);
        gm.CheckLevelTarget();
        Assert.True(Engine.RunUntil(() => won != null, 500));
        Assert.True(won);
        Assert.True(Door(1).isPlaying);
        // Clearing the last stage wins, opens its door and sends the player to its end point, 20 +
        // 6 = 26.
        Assert.Equal(26f, p.transform.position.x, 3);
    }

    [Fact]
    public void Cam()
    {
        Level.Load(1);
        var cc = CameraController.Instance;
        var t = cc.transform;
        var p = Level.Player.transform;
        Engine.RunUntil(() => !Level.Player.IsMoveToPoint, 200);
        int starts = 0;
        GameManager.Instance.OnGameStart += () => starts++;
        // The camera is moved off its point by hand, then set to Lerp back toward (0, 0, -10).
        t.position = new Vector3(4, 2, 0);
        cc.MotionState = CameraController.EState.Lerp;
        Engine.RunFrame();
        // One frame covers only part of the way: x falls from 4 into the range 3 to 3.9.
        Assert.InRange(t.position.x, 3, 3.9f);
        Assert.Equal(0, starts);
        // OnGameStart fires only once the camera has arrived, within .01, and the state then turns
        // to Stop.
        Assert.True(Engine.RunUntil(() => starts > 0, 500));
        Assert.True(Vector3.Distance(t.position, new Vector3(0, 0, -10)) < .01f);
        Assert.Equal(CameraController.EState.Stop, cc.MotionState);
        Engine.RunFrames(5);
        // Still 1 after more frames, so arriving raises the event once.
        Assert.Equal(1, starts);

        float x = t.position.x;
        cc.MotionState = CameraController.EState.Follow;
        // In Follow mode a player up to 2 units ahead of the camera leaves it still: at 1.5 and 2
        // the camera x does not change.
        p.position = new Vector3(1.5f, 0);
        Engine.RunFrame();
        p.position = new Vector3(2, 0);
        Engine.RunFrame();
        Assert.Equal(x, t.position.x, 3);
        // At 5 the camera moves 3 units, so the player is again 2 units ahead of it.
        p.position = new Vector3(5, 0);
        Engine.RunFrame();
        Assert.Equal(x + 3, t.position.x, 3);
    }

    [Fact]
    public void Loss()
    {
        GameObject gem = null, lava = null;
        Level.Load(1, s =>
        {
            gem = Level.Add("Gem", s);
            var u = gem.AddComponent<CollisionTagDeletUnit>();
            // DeletGameOver makes the unit's own removal a loss when something tagged Hot touches
            // it.
            u.DeletGameOver = true;
            u.Tags.Add("Hot");
            lava = Level.Add("Lava", s);
            lava.tag = "Hot";
            lava.AddComponent<BoxCollider2D>();
        });
        bool? won = null;
        GameManager.Instance.OnGameOver += w => won = w;
        gem.SendMessage("OnCollisionEnter2D", new Collision2D(lava.GetComponent<Collider2D>()));
        Assert.True(Engine.RunUntil(() => won != null, 200));
        Assert.False(won);
        // Uses Unity's == on the destroyed object, which compares equal to null once it is gone.
        Assert.True(gem == null);
        Assert.True(Level.Player.GetComponent<Animator>().GetTrigger("lose"));
    }

    [Fact]
    public void Rules()
    {
        GameObject a = null, b = null;
        EnemyCommonUnit e = null;
        Level.Load(1, s =>
        {
            Engine.SetField((a = Level.Add("A", s, 0, -2)).AddComponent<PlugUnit>(), "m_Index", 1);
            Engine.SetField((b = Level.Add("B", s, 0, -4)).AddComponent<PlugUnit>(), "m_Index", 2);
            e = Level.Enemy(s, 8);
        });
        var gm = GameManager.Instance;
        a.SendMessage("OnMouseDown");
        // While plug A is still moving a click on B is ignored, so only "1;" is recorded.
        b.SendMessage("OnMouseDown");
        Assert.Equal("1;", gm.GetPlugSequence());
        Engine.RunFrames(30);
        // After 30 frames A has reached x = 5 and the lock is released, so both later clicks are
        // recorded in order.
        Assert.Equal(5f, a.transform.position.x, 3);
        a.SendMessage("OnMouseDown");
        b.SendMessage("OnMouseDown");
        Assert.Equal("1;2;", gm.GetPlugSequence());

        int n = 0;
        bool? won = null;
        gm.OnGameOver += w => { won = w; n++; };
        var c = new Collision2D(Level.Player.GetComponent<Collider2D>());
        e.SendMessage("OnCollisionEnter2D", c);
        // Touching the enemy twice still ends the game once, and as a loss.
        e.SendMessage("OnCollisionEnter2D", c);
        Engine.RunFrames(200);
        Assert.Equal(1, n);
        Assert.False(won);
    }

    [Fact]
    public void Guide()
    {
        GameObject plug = null;
        Action<Transform> fill = s =>
        {
            plug = Level.Add("Plug", s);
            plug.AddComponent<PlugUnit>();
            Level.Add("Guide", plug.transform).AddComponent<LevelGuidMT>();
        };
        Level.Load(1, fill);
        // Loading the level logs guide step 0; the first plug click logs step 1.
        Assert.Contains("newGuide 0", Log);
        Assert.DoesNotContain("newGuide 1", Log);
        plug.SendMessage("OnMouseDown");
        Assert.Contains("newGuide 1", Log);
        // Loading the same level again logs no further newGuide line, so the total stays at the
        // two from the first load.
        Level.Load(1, fill);
        plug.SendMessage("OnMouseDown"); // lock of the moving plug freed by the new scene
        // The plug has the default m_Index of 0, and the click goes through because the new scene
        // freed the lock.
        Assert.Equal("0;", GameManager.Instance.GetPlugSequence());
        Assert.Equal(2, Log.Split("newGuide").Length - 1);
    }

    [Fact]
    public void Fluid()
    {
        var go = new GameObject("F");
        var o = new Vector3(2, 3);
        go.transform.position = o;
        var f = go.AddComponent<FluidCreator>();
        f.m_SpawnNum = 20;
        go.SendMessage("PreSpawn");
        // A second PreSpawn replaces the children rather than adding to them, so the count stays
        // at 20.
        go.SendMessage("PreSpawn");
        Assert.Equal(20, go.GetComponentsInChildren<FluidUnit>().Length);
        // Water is spawned within 0.5 of the creator's position.
        for (int i = 0; i < 20; i++) Assert.InRange(Vector3.Distance(go.transform.GetChild(i).position, o), 0, .5f);
        // Gas is spread over m_SpawnWidth: x within ±2 (half of 4) and y within ±0.5. At least one
        // particle farther than 0.6 out shows the spread is actually used.
        f.m_FluidState = FluidUnit.State.Gas;
        f.m_SpawnWidth = 4;
        go.SendMessage("PreSpawn");
        float far = 0;
        for (int i = 0; i < 20; i++)
        {
            var d = go.transform.GetChild(i).position - o;
            Assert.InRange(d.y, -.5f, .5f);
            Assert.InRange(d.x, -2, 2);
            far = Mathf.Max(far, Math.Abs(d.x));
        }
        Assert.True(far > .6f);
        go.SendMessage("ClearChild");
        Assert.Equal(0, go.transform.childCount);

        var red = Gizmos.color = new Color(1, 0, 0);
        go.SendMessage("OnDrawGizmos");
        // For gas the gizmo is one green cube at the creator, m_SpawnWidth wide and 1 high.
        Assert.Equal((o, new Vector3(4, 1), Color.green), Gizmos.Cubes[0]);
        Gizmos.color = red;
        f.m_FluidState = FluidUnit.State.Water;
        go.SendMessage("OnDrawGizmos");
        // For water it draws 63 green lines, each starting 0.5 from the centre and lying at z = 0.
        Assert.Equal(63, Gizmos.Lines.Count);
        foreach (var l in Gizmos.Lines)
        {
            Assert.Equal(.5f, Vector3.Distance(l.from, o), 3);
            Assert.Equal(0, l.to.z, 3);
            Assert.Equal(Color.green, l.color);
        }
        // Drawing puts the previous gizmo color back and leaves the matrix at identity.
        Assert.Equal(red, Gizmos.color);
        Assert.Equal(Matrix4x4.identity, Gizmos.matrix);
        go.SendMessage("Stop");
        // The Stop message disables the creator.
        Assert.False(f.enabled);
    }

    [Fact]
    public void Hint()
    {
        GameManager.IsShowHint = true;
        var steps = new PlugUnitBase[4];
        Level.Load(1, s =>
        {
            for (int i = 0; i < 4; i++)
            {
                // Slot 1 stays empty, so the hint sequence must skip a null step.
                if (i == 1) continue;
                var p = Level.Add("P" + i, s);
                Level.Add("Hint", p.transform).SetActive(false);
                steps[i] = p.AddComponent<PlugUnitBase>();
            }
        });
        var gm = GameManager.Instance;
        gm.m_PlugHintStep = steps;
        bool over = false;
        gm.OnHintOver += () => over = true;
        var shown = new List<int>();
        Func<int, bool> on = i => steps[i] != null && steps[i].transform.Find("Hint").gameObject.activeSelf;
        // Each frame records every step whose Hint child is active, until OnHintOver fires or 1000
        // frames pass.
        Assert.True(Engine.RunUntil(() =>
        {
            for (int i = 0; i < 4; i++) if (on(i) && !shown.Contains(i)) shown.Add(i);
            return over;
        }, 1000));
        // The steps light up in order 0, 2, 3; afterwards none is lit, the level is marked as
        // hinted, and the static show-hint flag is cleared.
        Assert.Equal(new[] { 0, 2, 3 }, shown);
        Assert.False(on(0) || on(2) || on(3));
        Assert.True(gm.IsNowLevelHint);
        Assert.False(GameManager.IsShowHint);
    }
}
