using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Xunit.Assert;
using E = EnemyCommonUnit;
using F = FluidUnit.State;

public class LevelUnitTests : EngineTest
{
    public LevelUnitTests() => Level.Load(1);
    static Transform S => Level.Stages[0].transform;
    static Animator A(Component c) => c.GetComponentInChildren<Animator>();
    static Animator P => A(Level.Player);
    static bool Runs => P.GetBool("run");
    static bool Over => GameManager.Instance.IsGameOver;
    static void R(int n = 1) => Engine.RunFrames(n);
    static GameObject G(object o) => o as GameObject ?? ((Component)o).gameObject;
    static void Hit(object a, object b, float v = 0, params ContactPoint2D[] c) => G(a).SendMessage("OnCollisionEnter2D", new Collision2D(G(b).GetComponent<Collider2D>(), new Vector2(0, v), c));
    static void In(object a, object b, string m = "OnTriggerEnter2D") => G(a).SendMessage(m, G(b).GetComponent<Collider2D>());
    static bool Flip(E e) => e.GetComponentInChildren<Spine.Unity.SkeletonAnimator>().skeleton.FlipX;
    static Transform[] Clones(string n) => Object.FindObjectsOfType<Transform>().Where(t => t.name == n + "(Clone)").ToArray();
    static T Set<T>(T o, string f, object v = null) { Engine.SetField(o, f, v ?? true); return o; }
    static FluidUnit Fluid(F s, int layer = 4) => Set(Body(layer: layer).AddComponent<FluidUnit>(), "m_CurrentState", s);

    static GameObject Body(string tag = "Untagged", float x = 0, float y = 9, int layer = 0)
    {
        var g = Level.Add(tag, S, x, y); (g.tag, g.layer) = (tag, layer); g.AddComponent<BoxCollider2D>();
        return g.AddComponent<Rigidbody2D>().gameObject;
    }

    static GameObject Dead(int enemy, int player)
    {
        var t = Body("DeadObject").AddComponent<DeadTargetUnit>();
        (t.IsDelet, t.EnemyFinishType, t.PlayerFinishType) = (true, (E.EDeadType)enemy, (PlayerController.EFinishType)player); return t.gameObject;
    }

    static E Enemy(float x, float y = 0, params string[] p)
    {
        var e = Level.Enemy(S, x, p); e.transform.position = new Vector3(x, y); return e;
    }

    static LineRenderer Laser(float x, float y, float angle)
    {
        var g = Level.Add("L", S, x, y); g.transform.rotation = Quaternion.AngleAxis(angle, new Vector3(0, 0, 1)); g.AddComponent<LaserLineUnit>();
        return g.AddComponent<LineRenderer>();
    }

    [Fact] // 11: chase a seen target, a LevelObstacle wall hides it; touch kills
    public void EnemyChases()
    {
        E r = Enemy(3), l = Enemy(-12); var w = Body(x: -9, y: 0, layer: LayerMask.NameToLayer("LevelObstacle")); w.SetActive(false); R(12);
        True(r.GetComponent<Rigidbody2D>().velocity.x == -5 && l.GetComponent<Rigidbody2D>().velocity.x == 5 && Flip(l) && !Flip(r));
        w.SetActive(true); R(); True(A(l).GetFloat("moveSpeed") == 0); Hit(r, Level.Player); True(P.GetTrigger("stone") && Over);
    }

    [Fact] // 11, 16: deaths by kind; drop item; DeadHide; key -> level check after 1.5 s
    public void EnemyDies()
    {
        var drop = new GameObject("Coin"); drop.SetActive(false); drop.AddComponent<Rigidbody2D>().mass = 2; Resources.Register("Coin", drop);
        var e = Enumerable.Range(0, 4).Select(i => Enemy(10 + 3 * i, 0, "deadFire", "deadElectric", "deadGas")).ToArray();
        GameObject hat = Level.Add("Hat", e[1].transform), d = Dead(4, 0);
        Set(e[1], "DeadHide", new[] { hat }); Set(e[0], "m_DropItemPrefab", drop); Set(e[3], "IsKey");
        e[0].GetComponent<Collider2D>().offset = new Vector2(0, .5f); R();
        In(e[0], Body("Hot")); In(e[1], Body("Electric")); In(e[2], Body("Gas")); Hit(e[3], d);
        True(A(e[0]).GetBool("deadFire") && A(e[1]).GetBool("deadElectric") && A(e[2]).GetBool("dead") && A(e[3]).GetBool("deadGas") && !hat.activeSelf);
        var coin = Clones("Coin")[0]; True(coin.GetComponent<Rigidbody2D>().velocity == new Vector2(0, 10) && coin.position == new Vector3(10, .5f));
        R(74); True(d == null && !Runs); R(); True(Runs);
    }

    [Fact] // 11, 16, #6: fast hits (recorded or relative speed); particle at the contact
    public void EnemyFastHit()
    {
        E a = Enemy(10, 9), b = Enemy(14, 9); var rock = Body("DeadObjectSpeed", 0, 20); rock.AddComponent<DeadObjectSpeedUnit>();
        var rb = rock.GetComponent<Rigidbody2D>(); rb.velocity = new Vector2(0, -4.9f); R(2); Hit(b, rock, 4.9f); False(A(b).GetBool("dead"));
        Hit(b, rock, 5); rb.velocity = new Vector2(0, -5); R(); Hit(a, rock, 0, new ContactPoint2D(new Vector2(10, 1), default));
        True(A(a).GetBool("dead") && A(b).GetBool("dead"));
        Equal(new[] { new Vector3(0, 20), new Vector3(10, 1) }, Clones("shouji").Select(t => t.position));
    }

    [Fact] // 11: finish items; ElectricEel kills a listed enemy
    public void EnemyFinishItemAndPrey()
    {
        E eel = Enemy(10), fish = Enemy(14, 0, "deadElectric"), k = Enemy(20); eel.name = "ElectricEel"; fish.name = "Fish";
        var bomb = Body(x: 25, y: 0); Set(eel, "List_KillEnemyName", new List<string> { "Fish" });
        Set(Set(k, "List_FinishItem", new List<GameObject> { bomb }), "IsKey"); R(2); True(Flip(eel) && Flip(k)); Hit(eel, fish); Hit(k, bomb); R();
        True(A(fish).GetBool("deadElectric") && A(eel).GetTrigger("attack") && A(k).GetTrigger("finish") && k.IsUnlock && bomb == null);
    }

    [Fact] // rule: missing death parameter -> "dead"; finished ignores later deaths
    public void EnemyDeathRules()
    {
        var e = Enemy(10, 0, "deadElectric"); R(); In(e, Body("Hot")); In(e, Body("Electric")); e.Dead(E.EDeadType.Electric);
        True(A(e).GetBool("dead") && !A(e).GetBool("deadFire") && !A(e).GetBool("deadElectric") && Clones("shandian").Length == 0);
    }

    [Fact] // 12: key fire out at the 15th water entry -> level check
    public void FireOut()
    {
        var f = Body("Fire"); var w = Fluid(F.Water); Set(f.AddComponent<FireUnit>(), "IsKey"); In(f, Body());
        for (int i = 0; i < 14; i++)
            In(f, w);
        True(f.activeSelf); In(f, w); True(!f.activeSelf && Runs);
    }

    [Fact] // 12: water to steam, to bubbles; lava to two stones
    public void FluidReactions()
    {
        GameObject hot = Body("Hot"), soap = Body("Soap"); FluidUnit w = Fluid(F.Water), lava = Fluid(F.Lava);
        var ws = Enumerable.Range(0, 10).Select(i => Fluid(F.Water)).ToArray(); Hit(w, hot); Hit(lava, Body("Cold"));
        foreach (var u in ws)
            Hit(u, soap);
        R(); True(w == null && lava == null && ws.All(u => u == null) && Clones("yanwu").Length == 1 && Log.Contains("[Sound] Common:chiiiii"));
        Equal(2, Clones("Stone").Count(t => t.parent == S && t.position == new Vector3(0, 9))); int n = Clones("Bubble").Length;
        True(n > 0 && n < 10 && n == Log.Split("Common:bubble").Length - 1);
    }

    [Fact] // 12, 13, rule: electrified water; spreads through water only
    public void Electricity()
    {
        GameObject el = Level.Add("El", S), fx = Level.Add("effect", el.transform), kid = Level.Add("Kid", S);
        el.AddComponent<ElectricUnit>(); kid.AddComponent<Animator>(); kid.AddComponent<ReactivityTrigger>();
        FluidUnit a = Fluid(F.Water), b = Fluid(F.Water), c = Fluid(F.Water), d = Set(Fluid(F.Water, 0), "b_IsElectric");
        var spark = Level.Add("Electric", b.transform); fx.SetActive(false); spark.SetActive(false); In(el, Body()); False(fx.activeSelf);
        In(el, a); In(el, a); Hit(c, b); Hit(b, a); Hit(c, d);
        True(a.IsElectric && b.IsElectric && !c.IsElectric && spark.activeSelf && fx.activeSelf && A(kid.transform).GetTrigger("fear"));
        Single(Log.Split('\n'), l => l.Contains("Common:electric"));
    }

    [Fact] // 14: plug out -> opens 0.2 s later unless one is back; closes 2 s later
    public void Extinguisher()
    {
        GameObject x = Level.Add("X", S), spray = Level.Add("Spray", x.transform), plug = Body("Plug"); var an = x.AddComponent<Animator>();
        spray.AddComponent<ParticleSystem>(); Set(x.AddComponent<FireExtinguisherUnit>(), "IsKey"); R();
        In(x, plug, "OnTriggerExit2D"); In(x, plug, "OnTriggerStay2D"); R(20); False(an.GetTrigger("open")); In(x, plug, "OnTriggerExit2D"); R(9);
        False(an.GetTrigger("open")); R(); True(an.GetTrigger("open")); R(99); True(spray.activeSelf && !Runs); R();
        True(an.GetTrigger("close") && !spray.activeSelf && Runs);
    }

    [Fact] // 15: beam to the emitter's left burns enemy and player, stops at obstacles
    public void LaserBurns()
    {
        var e = Enemy(4, 5, "deadFire"); Body(x: 7, y: 5); var l = Laser(0, 5, 180); R(2); Equal(3.5f, l.GetPosition(1).x, 3);
        True(A(e).GetBool("deadFire")); R(6); Equal(6.5f, l.GetPosition(1).x, 3); Laser(2, 0, 0); R(2); True(P.GetTrigger("fire") && Over);
    }

    [Fact] // 15, #6: two bounces off glass, path length MaxLength
    public void LaserBounces()
    {
        Body("Glass", 2, 7).GetComponent<BoxCollider2D>().size = new Vector2(4, 1);
        Body("Glass", 5, 10).GetComponent<BoxCollider2D>().size = new Vector2(1, 10); var l = Laser(0, 10, 135); R(2); Equal(4, l.positionCount);
        Equal(2.5f, l.GetPosition(1).x, 3); Equal(10, Enumerable.Range(1, 3).Sum(i => Vector3.Distance(l.GetPosition(i - 1), l.GetPosition(i))), 3);
    }

    [Fact] // 16: CollisionTagDeletUnit; DeadTargetUnit for the player
    public void ContactMarkers()
    {
        GameObject a = Body(), b = Body(), hot = Body("Hot"), x = Body(); a.AddComponent<CollisionTagDeletUnit>().Tags.Add("Hot");
        var u = b.AddComponent<CollisionTagDeletUnit>(); u.Tags.Add("Hot"); u.DeletGameOver = true; Hit(a, x); In(a, x); R(); True(a != null);
        Hit(a, hot); R(); True(a == null && !Over); In(b, hot); R(); True(b == null && Over && P.GetTrigger("lose")); Level.Load(1);
        var d = Dead(1, 2); Hit(Level.Player, d); R(); True(P.GetTrigger("fire") && d == null);
    }
}
