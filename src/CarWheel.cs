/*
 * Tracks one wheel of a Car. Its node transforms must be set through SetNodes before anything else
 * runs. UpdateCollision raycasts down from the skid node to decide ground contact.
 * UpdateCollisionVisual casts again to detect the HigherGround layer, which lifts the wheel, skid
 * and shadow nodes by the gutter height, and reads the tag of any SkidCollision hit as the ground
 * type. A single skid effect instance lives under the skid node from EnsureSkid until ReparentSkid
 * hands it to another parent and forgets it. The effect's ParticleSwapKey is kept set to the
 * current ground type.
 */
using UnityEngine;

/// <summary>
/// Acts as a visual target for wheel particles, mostly used for skidmarks
/// </summary>
public class CarWheel
{
    private const float gutterRayHeight = 0.05f;

    /// <summary>
    /// First aliases FrontLeft, so both are 0. Max equals the number of wheels.
    /// </summary>
    public enum Index
    {
        First = FrontLeft,

        FrontLeft   = 0,
        FrontRight  = 1,
        BackLeft    = 2,
        BackRight   = 3,

        Max = 4
    }
    /// <summary>
    /// Each wheel gets one bit from its Index. For example, BackLeft is 1 &lt;&lt; 2 = 4, Back is 4
    /// | 8 = 12, and All is 15.
    /// </summary>
    [System.Flags]
    public enum IndexFlags
    {
        None         = 0,
        FrontLeft    = 1 << (int)Index.FrontLeft,
        FrontRight   = 1 << (int)Index.FrontRight,
        Front        = FrontLeft | FrontRight,
        BackLeft     = 1 << (int)Index.BackLeft,
        BackRight    = 1 << (int)Index.BackRight,
        Back         = BackLeft | BackRight,
        All          = Front | Back
    }

    private Index m_index;
    private Car m_parent;
    private Transform m_node;
    private Transform m_skidNode, m_shadowNode;
    private string m_groundType = Tags.Ground;
    private bool m_isUpOnGutter;
    private Vector3 m_nodeStartPosition, m_skidNodeStartPosition;
    private bool m_isOnGround;
    private Transform m_currentSkidEffect;
    /// <summary>
    /// Buffer for RaycastNonAlloc, so at most two hits per cast are seen and any further hits are
    /// dropped.
    /// </summary>
    private RaycastHit[] m_groundHits = { new RaycastHit(), new RaycastHit() };
    private Transform m_specialParticleNode;

    public CarWheel(Index index, Car parent)
    {
        m_index = index;
        m_parent = parent;
    }

    /// <summary>
    /// Important to call this before any nodes are accessed
    /// </summary>
    /// <param name="node"></param>
    /// <param name="skid"></param>
    /// <param name="shadow"></param>
    public void SetNodes(Transform node, Transform skid, Transform shadow)
    {
        m_node = node;
        m_skidNode = skid;
        m_shadowNode = shadow;
        // Cars built for the masked UI list hide their shadow.
        if (m_parent.ForMaskedUIList)
        {
            m_shadowNode.gameObject.SetActive(false);
        }

        // Start positions are the resting local poses that UpdateCollisionVisual restores, or
        // offsets from, each call.
        m_nodeStartPosition = m_node.localPosition;
        m_skidNodeStartPosition = m_skidNode.localPosition;
    }

    public bool IsUpOnGutter
    {
        get { return m_isUpOnGutter; }
    }
    public bool IsOnGround
    {
        get { return m_isOnGround; }
    }

    public Transform Node
    {
        get { return m_node; }
    }

    public string OnGroundType
    {
        get
        {
            return m_groundType;
        }
    }

    public void UpdateCollision(float gutterHeight)
    {
        // The ray starts the suspension gutter height above the skid point and runs twice that
        // far. With a height of 0.1, it spans from +0.1 down to -0.1 around the wheel.
        Ray ray = new Ray(SkidNodePosition + new Vector3(0.0f, m_parent.SuspensionSettings.m_gutterHeight), Vector3.down);

        m_isOnGround = Physics.Raycast(ray, m_parent.SuspensionSettings.m_gutterHeight * 2.0f, (1 << Layers.Ground) | (1 << Layers.HigherGround));
    }

    public void SetSpecialParticle(Transform particle)
    {
        if (m_specialParticleNode != null)
        {
            GameObject.Destroy(m_specialParticleNode.gameObject);
            m_specialParticleNode = null;
        }

        if (particle != null)
        {
            // The particle prefab's own position is added as an offset to the wheel's world
            // position, and its rotation is combined with the wheel's. The instance is a child of
            // the wheel node. Passing null only clears the previous particle.
            m_specialParticleNode = GameObject.Instantiate(particle,
                                   m_node.transform.position + particle.transform.position,
                                   m_node.rotation * particle.rotation,
                                   m_node);
        }
    }

    public void UpdateCollisionVisual(float gutterHeight)
    {
        // When the wheel is already lifted, the skid node already sits gutterHeight higher, so
        // only the 0.05 margin is added. Otherwise the origin must start above the gutter to hit
        // it.
        Ray ray = new Ray(SkidNodePosition + (IsUpOnGutter ? new Vector3(0.0f, gutterRayHeight, 0.0f) : new Vector3(0.0f, gutterHeight + gutterRayHeight, 0.0f)), Vector3.down);

        // Both results reset each call. If several SkidCollision hits occur, the last one's tag
        // wins.
        m_isUpOnGutter = false;
        m_groundType = Tags.Ground;

        int hitCount = Physics.RaycastNonAlloc(ray, m_groundHits, float.MaxValue, (1 << Layers.HigherGround) | (1 << Layers.SkidCollision));

        for (int hitIndex = 0; hitIndex < hitCount; ++hitIndex)
        {
            if (m_groundHits[hitIndex].collider.gameObject.layer == Layers.HigherGround)
                m_isUpOnGutter = true;
            else if (m_groundHits[hitIndex].collider.gameObject.layer == Layers.SkidCollision)
                m_groundType = m_groundHits[hitIndex].collider.tag;
        }

        if (m_isUpOnGutter)
        {
            // Only the y value is lifted, to the start height plus gutterHeight. The else branch
            // restores the whole start position, x and z included.
            m_node.localPosition = new Vector3(m_node.localPosition.x, m_nodeStartPosition.y + gutterHeight, m_node.localPosition.z);
            m_skidNode.localPosition = new Vector3(m_skidNode.localPosition.x, m_skidNodeStartPosition.y + gutterHeight, m_skidNode.localPosition.z);
        }
        else
        {
            m_node.localPosition = m_nodeStartPosition;
            m_skidNode.localPosition = m_skidNodeStartPosition;
        }

        // The shadow copies the wheel node's local height.
        m_shadowNode.localPosition = new Vector3(m_shadowNode.localPosition.x, m_node.localPosition.y, m_shadowNode.localPosition.z);

        if (m_currentSkidEffect != null)
        {
            m_currentSkidEffect.GetComponent<ParticleSwapKey>().SetKey(m_groundType);
        }
    }

    public void SetRotation(Quaternion rotation)
    {
        m_node.localRotation = rotation;
    }

    public Transform SkidNode
    {
        get { return m_skidNode; }
    }

    public Vector3 SkidNodePosition
    {
        get
        {
            // Monster cars subtract the chassis lift, so rays start from the lowered point.
            if(m_parent.IsMonster)
                return m_skidNode.position - new Vector3(0.0f, m_parent.PropVisual.m_monsterChassisLift, 0.0f);
            else
                return m_skidNode.position;
        }
    }


    public Vector3 NodePosition
    {
        get
        {
            return m_node.position;
        }
    }

    public Vector3 NodeRight
    {
        get
        {
            // Each case points from this wheel toward the other wheel on the same axle. Left
            // wheels point rightward and right wheels point leftward. Max gives zero.
            switch (m_index)
            {
                case Index.First: return (m_parent.GetWheel(Index.FrontRight).NodePosition - NodePosition).normalized;
                case Index.FrontRight: return (m_parent.GetWheel(Index.First).NodePosition - NodePosition).normalized;

                case Index.BackLeft: return (m_parent.GetWheel(Index.BackRight).NodePosition - NodePosition).normalized;
                case Index.BackRight: return (m_parent.GetWheel(Index.BackLeft).NodePosition - NodePosition).normalized;

                default:
                    return Vector3.zero;
            }
        }
    }

    public bool IsSkidding
    {
        get
        {
            return m_currentSkidEffect != null;
        }
    }

    public void EnsureSkid(Transform effect)
    {
        if (m_currentSkidEffect == null)
        {
            // Only one effect exists at a time. Removing SelfDestroy keeps the instance alive
            // while it is attached.
            m_currentSkidEffect = GameObject.Instantiate<Transform>(effect);

            m_currentSkidEffect.gameObject.name = "Skid";
            // Passing false keeps the prefab's local pose relative to the skid node.
            m_currentSkidEffect.SetParent(m_skidNode, false);
            GameObject.Destroy(m_currentSkidEffect.GetComponent<SelfDestroy>());
        }
    }

    /// <summary>
    /// Requires IsSkidding. The effect is stopped but keeps its world pose under the new parent.
    /// Clearing the reference lets the next EnsureSkid create a fresh instance.
    /// </summary>
    public void ReparentSkid(Transform parent)
    {
        m_currentSkidEffect.GetComponent<ParticleSwapKey>().Stop();
        m_currentSkidEffect.SetParent(parent, true);
        m_currentSkidEffect = null;
    }
}
