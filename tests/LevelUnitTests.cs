/*
 * Tests one game unit at a time inside a one-stage level that the constructor loads, with the
 * player standing at x = -3. Helpers build bodies, enemies and lasers under the stage, and then
 * deliver collisions and triggers straight to the unit with SendMessage, so the physics engine
 * never has to bring two bodies together. Results are read from animator parameters, Unity's null
 * test on destroyed objects, instantiated "(Clone)" objects, and log lines for sounds. Timed
 * behaviour is checked by counting frames between RunFrames calls.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelUnitTests : EngineTest
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts in a freshly loaded level.
    /// </summary>
    public LevelUnitTests() => Level.Load(1);

    static Transform Stage => Level.Stages[0].transform;
    static Animator AnimatorOf(Component component) => component.GetComponentInChildren<Animator>();
    static Animator PlayerAnimator => AnimatorOf(Level.Player);
    static bool PlayerRuns => PlayerAnimator.GetBool("run");
    static bool IsGameOver => GameManager.Instance.IsGameOver;
    /// <summary>
    /// Takes either a GameObject or a Component; anything else fails the cast.
    /// </summary>
    static GameObject GameObjectOf(object thing) => thing as GameObject ?? ((Component)thing).gameObject;

    /// <summary>
    /// speed becomes the collision's relative velocity (0, speed), and contacts are its contact
    /// points.
    /// </summary>
    static void RaiseCollision(object target, object other, float speed = 0, params ContactPoint2D[] contacts) =>
        GameObjectOf(target).SendMessage("OnCollisionEnter2D", new Collision2D(GameObjectOf(other).GetComponent<Collider2D>(), new Vector2(0, speed), contacts));

    static void RaiseTrigger(object target, object other, string message = "OnTriggerEnter2D") =>
        GameObjectOf(target).SendMessage(message, GameObjectOf(other).GetComponent<Collider2D>());

    static bool IsFlipped(EnemyCommonUnit enemy) => enemy.GetComponentInChildren<Spine.Unity.SkeletonAnimator>().skeleton.FlipX;
    /// <summary>
    /// Finds objects made by Instantiate through the "(Clone)" suffix that Unity adds to copies.
    /// </summary>
    static Transform[] Clones(string name) => Object.FindObjectsOfType<Transform>().Where(t => t.name == name + "(Clone)").ToArray();

    static T SetField<T>(T target, string field, object value)
    {
        Engine.SetField(target, field, value);
        return target;
    }

    /// <summary>
    /// Layer 4 is Unity's built-in Water layer; the state is written into m_CurrentState.
    /// </summary>
    static FluidUnit MakeFluid(FluidUnit.State state, int layer = 4) => SetField(MakeBody(layer: layer).AddComponent<FluidUnit>(), "m_CurrentState", state);
    static FluidUnit MakeWater(int layer = 4) => MakeFluid(FluidUnit.State.Water, layer);

    /// <summary>
    /// The name doubles as the tag. With the default y = 9 a body sits above the player's line.
    /// </summary>
    static GameObject MakeBody(string tag = "Untagged", float x = 0, float y = 9, int layer = 0)
    {
        var body = Level.Add(tag, Stage, x, y);
        body.tag = tag;
        body.layer = layer;
        body.AddComponent<BoxCollider2D>();
        body.AddComponent<Rigidbody2D>();
        return body;
    }

    /// <summary>
    /// IsDelet makes the object remove itself after it has been hit.
    /// </summary>
    static GameObject MakeDeadObject(EnemyCommonUnit.EDeadType enemyFinish, PlayerController.EFinishType playerFinish)
    {
        var target = MakeBody("DeadObject").AddComponent<DeadTargetUnit>();
        target.IsDelet = true;
        target.EnemyFinishType = enemyFinish;
        target.PlayerFinishType = playerFinish;
        return target.gameObject;
    }

    static EnemyCommonUnit MakeEnemy(float x, float y = 0, params string[] parameters)
    {
        var enemy = Level.Enemy(Stage, x, parameters);
        enemy.transform.position = new Vector3(x, y);
        return enemy;
    }

    static LineRenderer MakeLaser(float x, float y, float angle)
    {
        var laser = Level.Add("L", Stage, x, y);
        // Rotates the laser by the given angle around the z axis.
        laser.transform.rotation = Quaternion.AngleAxis(angle, new Vector3(0, 0, 1));
        laser.AddComponent<LaserLineUnit>();
        return laser.AddComponent<LineRenderer>();
    }

    // chases what it sees, not past a LevelObstacle; touch kills
    [Fact]
    public void EnemyChases()
    {
        var right = MakeEnemy(3);
        var left = MakeEnemy(-12);
        // The wall stands at x = -9, between the left enemy at -12 and the player at -3, and
        // starts inactive.
        var wall = MakeBody(x: -9, y: 0, layer: LayerMask.NameToLayer("LevelObstacle"));
        wall.SetActive(false);
        Engine.RunFrames(12);
        // Both enemies head for the player at speed 5, from opposite sides.
        Assert.True(right.GetComponent<Rigidbody2D>().velocity.x == -5 && left.GetComponent<Rigidbody2D>().velocity.x == 5);
        // Only the enemy left of the player, which faces right, has its Spine skeleton flipped.
        Assert.True(IsFlipped(left) && !IsFlipped(right));
        wall.SetActive(true);
        Engine.RunFrame();
        // Once the wall is active the left enemy loses sight of the player and stops.
        Assert.Equal(0, AnimatorOf(left).GetFloat("moveSpeed"));
        RaiseCollision(right, Level.Player);
        // Touching the player turns them to stone and ends the game.
        Assert.True(PlayerAnimator.GetTrigger("stone") && IsGameOver);
    }

    // deaths by kind, drop, DeadHide; key -> level check
    [Fact]
    public void EnemyDies()
    {
        // The coin prefab is registered inactive under "Coin" with mass 2 so that a dropped copy
        // can be found by its clone name.
        var prefab = new GameObject("Coin");
        prefab.SetActive(false);
        prefab.AddComponent<Rigidbody2D>().mass = 2;
        Resources.Register("Coin", prefab);
        // Four enemies at x = 10, 13, 16 and 19, each with the three death parameters.
        var enemies = Enumerable.Range(0, 4).Select(i => MakeEnemy(10 + 3 * i, 0, "deadFire", "deadElectric", "deadGas")).ToArray();
        var hat = Level.Add("Hat", enemies[1].transform);
        var killer = MakeDeadObject(EnemyCommonUnit.EDeadType.Gas, PlayerController.EFinishType.Lose);
        SetField(enemies[1], "DeadHide", new[] { hat });
        SetField(enemies[0], "m_DropItemPrefab", prefab);
        SetField(enemies[3], "IsKey", true);
        // The drop point follows the collider offset: with .5 up, the coin appears at (10, .5).
        enemies[0].GetComponent<Collider2D>().offset = new Vector2(0, .5f);
        Engine.RunFrame();
        RaiseTrigger(enemies[0], MakeBody("Hot"));
        RaiseTrigger(enemies[1], MakeBody("Electric"));
        RaiseTrigger(enemies[2], MakeBody("Gas"));
        RaiseCollision(enemies[3], killer);
        Assert.True(AnimatorOf(enemies[0]).GetBool("deadFire") && AnimatorOf(enemies[1]).GetBool("deadElectric"));
        Assert.True(AnimatorOf(enemies[2]).GetBool("deadGas") && AnimatorOf(enemies[3]).GetBool("deadGas") && !hat.activeSelf);
        var coin = Clones("Coin")[0];
        // The dropped coin is given an upward velocity of 10.
        Assert.True(coin.GetComponent<Rigidbody2D>().velocity == new Vector2(0, 10) && coin.position == new Vector3(10, .5f));
        // The killer is gone and the player still waits after 74 frames; on the 75th the dead key
        // enemy sets the player running.
        Engine.RunFrames(74);
        Assert.True(killer == null && !PlayerRuns);
        Engine.RunFrame();
        Assert.True(PlayerRuns);
    }

    // fast hits kill; particle at the contact
    [Fact]
    public void EnemyFastHit()
    {
        var first = MakeEnemy(10, 9);
        var second = MakeEnemy(14, 9);
        var rock = MakeBody("DeadObjectSpeed", 0, 20);
        rock.AddComponent<DeadObjectSpeedUnit>();
        var rockBody = rock.GetComponent<Rigidbody2D>();
        rockBody.velocity = new Vector2(0, -4.9f);
        Engine.RunFrames(2);
        // A hit at relative speed 4.9 does not kill, while 5 does.
        RaiseCollision(second, rock, 4.9f);
        Assert.False(AnimatorOf(second).GetBool("dead"));
        RaiseCollision(second, rock, 5);
        rockBody.velocity = new Vector2(0, -5);
        Engine.RunFrame();
        // With zero relative speed this hit can kill only through the rock's own velocity of 5.
        RaiseCollision(first, rock, 0, new ContactPoint2D(new Vector2(10, 1), default));
        Assert.True(AnimatorOf(first).GetBool("dead") && AnimatorOf(second).GetBool("dead"));
        // One hit particle is expected at (0, 20), and the other at the contact point (10, 1) of
        // the hit on first.
        Assert.Equal(new[] { new Vector3(0, 20), new Vector3(10, 1) }, Clones("shouji").Select(t => t.position));
    }

    // finish items; ElectricEel kills listed prey
    [Fact]
    public void EnemyFinishItemAndPrey()
    {
        var eel = MakeEnemy(10);
        var fish = MakeEnemy(14, 0, "deadElectric");
        var key = MakeEnemy(20);
        eel.name = "ElectricEel";
        fish.name = "Fish";
        var bomb = MakeBody(x: 25, y: 0);
        SetField(eel, "List_KillEnemyName", new List<string> { "Fish" });
        SetField(key, "List_FinishItem", new List<GameObject> { bomb });
        SetField(key, "IsKey", true);
        Engine.RunFrames(2);
        // Both enemies stand right of the player, and after two frames they face left, shown by
        // the flip.
        Assert.True(IsFlipped(eel) && IsFlipped(key));
        // The eel kills a collided enemy whose name is in its list and plays its attack.
        RaiseCollision(eel, fish);
        RaiseCollision(key, bomb);
        Engine.RunFrame();
        Assert.True(AnimatorOf(fish).GetBool("deadElectric") && AnimatorOf(eel).GetTrigger("attack"));
        // Touching an object from the key enemy's finish-item list plays finish, unlocks it and
        // destroys the item.
        Assert.True(AnimatorOf(key).GetTrigger("finish") && key.IsUnlock && bomb == null);
    }

    // unknown death parameter -> "dead"; dies once
    [Fact]
    public void EnemyDeathRules()
    {
        var enemy = MakeEnemy(10, 0, "deadElectric");
        Engine.RunFrame();
        // The enemy has no deadFire parameter, so a fire death falls back to "dead".
        RaiseTrigger(enemy, MakeBody("Hot"));
        RaiseTrigger(enemy, MakeBody("Electric"));
        enemy.Dead(EnemyCommonUnit.EDeadType.Electric);
        // The later electric trigger and the direct Dead call change nothing: the first death
        // stands.
        Assert.True(AnimatorOf(enemy).GetBool("dead"));
        Assert.True(!AnimatorOf(enemy).GetBool("deadFire") && !AnimatorOf(enemy).GetBool("deadElectric"));
        // No electric effect ("shandian") is spawned for the ignored electric deaths.
        Assert.Empty(Clones("shandian"));
    }

    // key fire out at the 15th water drop
    [Fact]
    public void FireOut()
    {
        var fire = MakeBody("Fire");
        var water = MakeWater();
        SetField(fire.AddComponent<FireUnit>(), "IsKey", true);
        // A body with no fluid on it does not count as a drop.
        RaiseTrigger(fire, MakeBody());
        for (int i = 0; i < 14; i++)
        {
            RaiseTrigger(fire, water);
        }
        Assert.True(fire.activeSelf);
        // The fifteenth drop puts out the key fire and starts the player.
        RaiseTrigger(fire, water);
        Assert.True(!fire.activeSelf && PlayerRuns);
    }

    // water to steam or bubbles; lava to two stones
    [Fact]
    public void FluidReactions()
    {
        var hot = MakeBody("Hot");
        var soap = MakeBody("Soap");
        var water = MakeWater();
        var lava = MakeFluid(FluidUnit.State.Lava);
        var soapy = Enumerable.Range(0, 10).Select(i => MakeWater()).ToArray();
        RaiseCollision(water, hot);
        RaiseCollision(lava, MakeBody("Cold"));
        foreach (var drop in soapy)
        {
            RaiseCollision(drop, soap);
        }
        Engine.RunFrame();
        // All reacting fluids are destroyed: water by heat, lava by cold, and every soapy drop.
        Assert.True(water == null && lava == null && soapy.All(drop => drop == null));
        Assert.Single(Clones("yanwu"));
        Assert.Contains("[Sound] Common:chiiiii", Log);
        // Lava meeting cold leaves two stones under the stage at the lava's own position (0, 9).
        Assert.Equal(2, Clones("Stone").Count(t => t.parent == Stage && t.position == new Vector3(0, 9)));
        int bubbles = Clones("Bubble").Length;
        // Ten soapy drops give between 1 and 9 bubbles, and each bubble logs its own bubble sound.
        Assert.InRange(bubbles, 1, 9);
        Assert.Equal(bubbles, Log.Split("Common:bubble").Length - 1);
    }

    // electricity spreads through water only
    [Fact]
    public void Electricity()
    {
        var electric = Level.Add("El", Stage);
        var effect = Level.Add("effect", electric.transform);
        var kid = Level.Add("Kid", Stage);
        electric.AddComponent<ElectricUnit>();
        kid.AddComponent<Animator>();
        kid.AddComponent<ReactivityTrigger>();
        var waterA = MakeWater();
        var waterB = MakeWater();
        var waterC = MakeWater();
        // Flagged as electric but on layer 0, outside the Water layer.
        var chargedDry = SetField(MakeWater(0), "b_IsElectric", true);
        var spark = Level.Add("Electric", waterB.transform);
        effect.SetActive(false);
        spark.SetActive(false);
        RaiseTrigger(electric, MakeBody());
        Assert.False(effect.activeSelf);
        RaiseTrigger(electric, waterA);
        RaiseTrigger(electric, waterA);
        // C touches B while B is still uncharged, so C stays uncharged.
        RaiseCollision(waterC, waterB);
        // B touches the charged A and takes the charge, turning on its "Electric" child.
        RaiseCollision(waterB, waterA);
        // The charge does not pass from the dry drop, so C stays uncharged.
        RaiseCollision(waterC, chargedDry);
        Assert.True(waterA.IsElectric && waterB.IsElectric && !waterC.IsElectric);
        Assert.True(spark.activeSelf && effect.activeSelf && AnimatorOf(kid.transform).GetTrigger("fear"));
        // The electric sound is logged once, even though charge reached A twice and then passed on
        // to B.
        Assert.Single(Log.Split('\n'), line => line.Contains("Common:electric"));
    }

    // plug out -> opens 0.2 s later, closes 2 s later
    [Fact]
    public void Extinguisher()
    {
        var extinguisher = Level.Add("X", Stage);
        var spray = Level.Add("Spray", extinguisher.transform);
        var plug = MakeBody("Plug");
        var animator = extinguisher.AddComponent<Animator>();
        spray.AddComponent<ParticleSystem>();
        SetField(extinguisher.AddComponent<FireExtinguisherUnit>(), "IsKey", true);
        Engine.RunFrame();
        // A stay right after the exit cancels the pending opening, so nothing opens within 20
        // frames.
        RaiseTrigger(extinguisher, plug, "OnTriggerExit2D");
        RaiseTrigger(extinguisher, plug, "OnTriggerStay2D");
        Engine.RunFrames(20);
        Assert.False(animator.GetTrigger("open"));
        RaiseTrigger(extinguisher, plug, "OnTriggerExit2D");
        // After a clean exit the trigger comes on the 10th frame, matching the 0.2 s in the
        // comment above at 0.02 s a frame.
        Engine.RunFrames(9);
        Assert.False(animator.GetTrigger("open"));
        Engine.RunFrame();
        Assert.True(animator.GetTrigger("open"));
        // The spray runs for 100 frames, 2 s, holding the player; on the 100th it closes, the
        // spray stops and the player runs.
        Engine.RunFrames(99);
        Assert.True(spray.activeSelf && !PlayerRuns);
        Engine.RunFrame();
        Assert.True(animator.GetTrigger("close") && !spray.activeSelf && PlayerRuns);
    }

    // beam burns enemy and player, stops at walls
    [Fact]
    public void LaserBurns()
    {
        var enemy = MakeEnemy(4, 5, "deadFire");
        MakeBody(x: 7, y: 5);
        var beam = MakeLaser(0, 5, 180);
        Engine.RunFrames(2);
        // The beam ends at the enemy's near edge, 4 - 0.5 = 3.5, and burns it.
        Assert.Equal(3.5f, beam.GetPosition(1).x, 3);
        Assert.True(AnimatorOf(enemy).GetBool("deadFire"));
        Engine.RunFrames(6);
        // With the enemy dead the beam reaches the next box's edge at 7 - 0.5 = 6.5.
        Assert.Equal(6.5f, beam.GetPosition(1).x, 3);
        // A second beam, at y = 0, reaches the player at x = -3, sets them on fire and ends the
        // game.
        MakeLaser(2, 0, 0);
        Engine.RunFrames(2);
        Assert.True(PlayerAnimator.GetTrigger("fire") && IsGameOver);
    }

    // bounces off glass, path length MaxLength
    [Fact]
    public void LaserBounces()
    {
        MakeBody("Glass", 2, 7).GetComponent<BoxCollider2D>().size = new Vector2(4, 1);
        MakeBody("Glass", 5, 10).GetComponent<BoxCollider2D>().size = new Vector2(1, 10);
        var beam = MakeLaser(0, 10, 135);
        Engine.RunFrames(2);
        // Four points: the start, two bounces off glass and the end.
        Assert.Equal(4, beam.positionCount);
        Assert.Equal(2.5f, beam.GetPosition(1).x, 3);
        // The first bounce is at x = 2.5, and the three segments add up to 10, the beam's full
        // length.
        Assert.Equal(10, Enumerable.Range(1, 3).Sum(i => Vector3.Distance(beam.GetPosition(i - 1), beam.GetPosition(i))), 3);
    }

    // CollisionTagDeletUnit; DeadTargetUnit on the player
    [Fact]
    public void ContactMarkers()
    {
        var quiet = MakeBody();
        var fatal = MakeBody();
        var hot = MakeBody("Hot");
        var other = MakeBody();
        quiet.AddComponent<CollisionTagDeletUnit>().Tags.Add("Hot");
        var fatalUnit = fatal.AddComponent<CollisionTagDeletUnit>();
        fatalUnit.Tags.Add("Hot");
        fatalUnit.DeletGameOver = true;
        // Untagged contacts by collision or trigger leave the unit in place.
        RaiseCollision(quiet, other);
        RaiseTrigger(quiet, other);
        Engine.RunFrame();
        Assert.True(quiet != null);
        // A Hot collision removes a unit that has no DeletGameOver without ending the game.
        RaiseCollision(quiet, hot);
        Engine.RunFrame();
        Assert.True(quiet == null && !IsGameOver);
        // A trigger from a Hot object counts as well; with DeletGameOver it loses the game and the
        // player plays lose.
        RaiseTrigger(fatal, hot);
        Engine.RunFrame();
        Assert.True(fatal == null && IsGameOver && PlayerAnimator.GetTrigger("lose"));
        // Reloads the level so the player-contact check starts before any game over.
        Level.Load(1);
        var killer = MakeDeadObject(EnemyCommonUnit.EDeadType.Normal, PlayerController.EFinishType.Fire);
        // When it touches the player, the dead object's PlayerFinishType of Fire plays fire, and
        // IsDelet removes the object.
        RaiseCollision(Level.Player, killer);
        Engine.RunFrame();
        Assert.True(PlayerAnimator.GetTrigger("fire") && killer == null);
    }
}
