/*
 * Spawn loads one prefab from Resources, chosen by fluid state and gas colour, and places
 * m_SpawnNum copies as children. Gas fills a width-by-height box; other fluids fill a disc of
 * radius m_SpawnRange turned by the object's rotation. The gizmo draws the same box or circle. The
 * "Spawn" menu clears existing children first, so it replaces earlier particles instead of adding
 * to them.
 */
using UnityEngine;

/// <summary>
/// A fluid spawner: its editor menus lay out its particles as children inside the area that its
/// gizmo draws, or clear them.
/// </summary>
public class FluidCreator : MonoBehaviour
{
    public enum EGasType
    {
        Green,
        Blue
    }

    public EGasType m_GasType;
    public float m_FluidLifeTime = 3;
    public FluidUnit.State m_FluidState = FluidUnit.State.Water;
    /// <summary>
    /// Radius of the spawn disc for non-gas fluids.
    /// </summary>
    [Range(0, 2)]
    public float m_SpawnRange = 0.5f;
    public int m_SpawnNum = 50;
    [Header("Gas")]
    public float m_SpawnWidth = 1;
    public float m_SpawnHeigh = 1;
    public Color m_GizmosColor = Color.green;

    private void Spawn()
    {
        // The gas prefab follows the gas colour; water and lava have one prefab each.
        string path = m_FluidState == FluidUnit.State.Gas ? "Fluid/Gas" + m_GasType : "Fluid/" + m_FluidState;
        FluidUnit prefab = Resources.Load<FluidUnit>(path);
        for (int i = 0; i < m_SpawnNum; i++)
        {
            Vector3 offset;
            if (m_FluidState == FluidUnit.State.Gas)
            {
                // A random value in plus or minus the width, halved, spans the full width centred
                // on the object. For example, a width of 1 gives x from -0.5 to 0.5, matching the
                // gizmo cube.
                offset = new Vector3(Random.Range(-m_SpawnWidth, m_SpawnWidth), Random.Range(-m_SpawnHeigh, m_SpawnHeigh)) * 0.5f;
            }
            else
            {
                float angle = Random.Range(0f, 2 * Mathf.PI);
                // The radius is picked uniformly from zero to m_SpawnRange, so particles crowd
                // toward the centre of the disc.
                offset = transform.rotation * new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * Random.Range(0f, m_SpawnRange);
            }
            // Each copy is parented to this transform, then moved to its world position.
            FluidUnit unit = Instantiate<FluidUnit>(prefab, transform);
            unit.transform.position = transform.position + offset;
        }
    }

    void Stop()
    {
        enabled = false;
    }

    private void OnDrawGizmos()
    {
        if (m_FluidState == FluidUnit.State.Gas)
        {
            Gizmos.color = m_GizmosColor;
            Gizmos.DrawWireCube(transform.position, new Vector3(m_SpawnWidth, m_SpawnHeigh));
        }
        else
        {
            // Steps of 0.1 radian give 63 points around the circle. The last line closes the loop
            // back to the first point.
            float intervalAngle = 0.1f;
            Matrix4x4 oldMatrix = Gizmos.matrix;
            // The 90-degree turn about x moves the circle from the x-z plane into the object's x-y
            // plane, matching the spawn disc.
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation * Quaternion.AngleAxis(90, Vector3.right), Vector3.one);
            Color oldColor = Gizmos.color;
            Gizmos.color = m_GizmosColor;
            Vector3 fromNode = Vector3.zero;
            Vector3 startNode = Vector3.zero;
            for (float angle = 0; angle < 2 * Mathf.PI; angle += intervalAngle)
            {
                float cosA = m_SpawnRange * Mathf.Cos(angle);
                float sinA = m_SpawnRange * Mathf.Sin(angle);
                Vector3 currentNode = new Vector3(cosA, 0, sinA);
                if (angle == 0)
                {
                    startNode = currentNode;
                }
                else
                {
                    Gizmos.DrawLine(fromNode, currentNode);
                }
                fromNode = currentNode;
            }
            Gizmos.DrawLine(startNode, fromNode);
            // Restores the gizmo colour and matrix so later drawing is unaffected.
            Gizmos.color = oldColor;
            Gizmos.matrix = oldMatrix;
        }
    }

    [ContextMenu("Spawn")]
    private void PreSpawn()
    {
        ClearChild();
        Spawn();
    }

    [ContextMenu("Clear")]
    private void ClearChild()
    {
        // Iterates backwards so removing a child does not shift the indices still to visit.
        // DestroyImmediate also works in edit mode, where these menus run.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
    }
}
