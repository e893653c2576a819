using UnityEngine;

/// <summary>
/// Draws a laser from this object along its local left, bouncing off glass; it burns characters it
/// hits.
/// </summary>
public class LaserLineUnit : MonoBehaviour
{
    private LineRenderer m_Line;
    private float nowLength;
    private RaycastHit2D hit;
    private LayerMask castLayer;
    public float MaxLength = 10;
    float _interval = 1;
    // Use this for initialization
    void Start()
    {
        if (m_Line == null)
        {
            m_Line = GetComponent<LineRenderer>();
        }
        m_Line.positionCount = 1;
        m_Line.SetPosition(0, transform.position);
        nowLength = 0;
        // Finished objects on "OnlyDefault" and "PlugDrag" objects never block the beam.
        castLayer = ~((1 << LayerMask.NameToLayer("OnlyDefault")) | (1 << LayerMask.NameToLayer("PlugDrag")));
    }

    // Update is called once per frame
    void Update()
    {
        // Recasts about every 0.1 seconds; _interval starts at 1 so the first frame casts at once.
        if (_interval < 0.1f)
        {
            _interval += Time.deltaTime;
            return;
        }
        _interval = 0f;
        m_Line.positionCount = 1;
        m_Line.SetPosition(0, transform.position);
        nowLength = 0;
        // -transform.right is the object's local left.
        LaunchLine(transform.position, -transform.right);
    }

    private bool LaunchLine(Vector2 origin, Vector2 dir)
    {
        // Recursion ends once the total length reaches MaxLength.
        if (nowLength >= MaxLength)
        {
            return false;
        }
        hit = Physics2D.Raycast(origin, dir, MaxLength - nowLength, castLayer);
        if (hit.collider != null)//射线发生了碰撞
        {
            // Adds this segment's length, from its own origin to the hit, so after a bounce the
            // beam still reaches MaxLength along its path.
            nowLength += Vector2.Distance(origin, hit.point);
            m_Line.positionCount += 1;
            m_Line.SetPosition(m_Line.positionCount - 1, hit.point);

            if (hit.rigidbody != null)//碰撞到带刚体物体
            {
                if (hit.rigidbody.gameObject.layer == LayerMask.NameToLayer("Character"))
                {
                    switch (hit.rigidbody.gameObject.tag)
                    {
                        case "Enemy":
                            hit.rigidbody.gameObject.GetComponent<EnemyCommonUnit>().Dead(EnemyCommonUnit.EDeadType.Fire);
                            break;
                        case "Player":
                            hit.rigidbody.gameObject.GetComponent<PlayerController>().SetFinishState(PlayerController.EFinishType.Fire, false);
                            break;
                    }
                }
                else if (hit.rigidbody.gameObject.CompareTag("Glass"))//玻璃反射
                {
                    // The reflected cast starts 0.01 off the glass surface, counted in the length,
                    // so it cannot hit the same collider again at distance zero.
                    Vector2 reflect = Vector2.Reflect(hit.point - origin, hit.normal).normalized;
                    nowLength += 0.01f;
                    LaunchLine(hit.point + reflect * 0.01f, reflect);
                }
            }
            return true;
        }
        else
        {
            m_Line.positionCount += 1;
            // A miss extends the beam by the remaining length, e.g. MaxLength 10 with 4 used draws
            // 6 more units.
            m_Line.SetPosition(m_Line.positionCount - 1, origin + dir * (MaxLength - nowLength));
            nowLength = MaxLength;
            return false;
        }
    }

}
