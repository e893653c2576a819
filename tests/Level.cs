using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A level scene laid out as its scene asset would be: stages 20 units apart, each with its
/// points and door, the player, the main camera and the GameManager.
/// </summary>
public static class Level
{
    public static GameObject[] Stages;
    public static PlayerController Player;

    public static GameObject Add(string name, Transform parent, float x = 0, float y = 0)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(parent);
        obj.transform.position = new Vector3(x, y);
        return obj;
    }

    /// <summary>
    /// Loads the level scene and runs its first frame; fill adds a stage's own objects.
    /// </summary>
    public static void Load(int stageCount, Action<Transform> fill = null, bool lowGravity = false)
    {
        SceneManager.RegisterScene("Level", () =>
        {
            Stages = new GameObject[stageCount];
            for (int i = 0; i < stageCount; i++)
            {
                Transform stage = Add("Stage" + i, null, 20 * i).transform;
                Add("PlayerSpawnPoint", stage, 20 * i - 6);
                Add("PlayerStartPoint", stage, 20 * i - 3);
                Add("CameraPoint", stage, 20 * i);
                Add("PlayerEndPoint", stage, 20 * i + 6);
                Add("Door", stage, 20 * i + 5).AddComponent<Animation>();
                fill?.Invoke(stage);
                Stages[i] = stage.gameObject;
            }
            GameObject player = Add("Player", null);
            player.tag = "Player";
            player.layer = LayerMask.NameToLayer("Character");
            player.AddComponent<Rigidbody2D>();
            player.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
            player.AddComponent<Animator>();
            Player = player.AddComponent<PlayerController>();
            GameObject camera = Add("Main Camera", null);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraController>();
            Engine.SetField(Add("GameManager", null).AddComponent<GameManager>(), "m_LevelRoot", Stages);
        });
        GameManager.SetConfigToLoadScene(new LevelConfig { SceneName = "Level", IsLowGravity = lowGravity });
        Engine.RunFrame();
    }

    /// <summary>
    /// An enemy as its prefab holds it: body, box, animator, Spine child and EnemyCommonUnit.
    /// </summary>
    public static EnemyCommonUnit Enemy(Transform parent, float x, params string[] animatorParameters)
    {
        GameObject enemy = Add("Enemy", parent, x);
        enemy.tag = "Enemy";
        enemy.layer = LayerMask.NameToLayer("Character");
        enemy.AddComponent<Rigidbody2D>().gravityScale = 0;
        enemy.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
        Animator animator = enemy.AddComponent<Animator>();
        Array.ForEach(animatorParameters, animator.AddParameter);
        Add("Spine", enemy.transform, x).AddComponent<Spine.Unity.SkeletonAnimator>();
        return enemy.AddComponent<EnemyCommonUnit>();
    }
}
