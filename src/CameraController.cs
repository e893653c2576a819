/*
 * Moves the camera each frame according to MotionState. Stop holds it still, Follow tracks the
 * player horizontally once the player nears the right edge of the screen, and Lerp eases toward
 * the level's "CameraPoint" and then starts the game. Other code reaches the camera through the
 * static instance.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public EState MotionState;
    private Vector3? nextPos;
    private float? deltaX;
    public enum EState
    {
        Stop,
        Follow,
        Lerp
    }

    /// <summary>
    /// Set in Awake, so the last instance to wake is the one other code sees.
    /// </summary>
    public static CameraController Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        switch (MotionState)
        {
            case EState.Stop:
                // Clearing the offset means the next Follow phase measures a fresh gap between
                // camera and player.
                deltaX = null;
                break;
            case EState.Follow:
                Vector2 screenPos = Camera.main.WorldToScreenPoint(PlayerController.Instance.transform.position);
                // Following starts only when the player's screen x is at least 80% of the width.
                // For example, on a 1000-pixel screen that is x of 800 or more. The offset
                // captured at that moment keeps the player near that spot while moving right.
                if (screenPos.x / Screen.width >= .8f)
                {
                    if (!deltaX.HasValue)
                        deltaX = transform.position.x - PlayerController.Instance.transform.position.x;
                    Vector3 pos = transform.position;
                    pos.x = PlayerController.Instance.transform.position.x + deltaX.Value;
                    transform.position = pos;
                }
                break;
            case EState.Lerp:
                if (!nextPos.HasValue)
                {
                    Vector3 pos = GameManager.Instance.GetLevelObjTransform("CameraPoint").position;
                    pos.z = -10;
                    nextPos = pos;
                }
                // The lerp factor scales with frame time, so each frame closes a fraction of the
                // remaining gap and never quite arrives. The 0.01 distance check ends the move.
                transform.position = Vector3.Lerp(transform.position, nextPos.Value, Time.deltaTime * GameSetting.CameraLerpSpeed);
                if (Vector3.Distance(transform.position, nextPos.Value) < .01f)
                {
                    nextPos = null;
                    MotionState = EState.Stop;
                    GameManager.Instance.GameStart();
                }
                break;
        }
    }
}
