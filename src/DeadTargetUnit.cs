/*
 * Settings a deadly object passes on: death types and self-destruction on use.
 */
using UnityEngine;

public class DeadTargetUnit : MonoBehaviour
{
    public bool IsDelet;
    public PlayerController.EFinishType PlayerFinishType;
    public EnemyCommonUnit.EDeadType EnemyFinishType;
}
