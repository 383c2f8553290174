/*
 * Holds the inspector settings of one path node (velocity, behaviour, its duration and a
 * disturbance radius) and remembers its parent object on Start.
 */
using UnityEngine;

public class PathEditObj : MonoBehaviour 
{
    #region 可序列化部分
    public float Velocity = 1;    //相对于上个节点的速度
	public PathBehavior Behavior = PathBehavior.MOVE;		//行为
	[Tooltip("节点行为持续时间，仅对非move类型有效，且超过到达下一节点时间时会被自动校正")]
	public float BehaviorDuration = 0;		//持续时间，自动校正到结束时间，move类不校正
	[Tooltip("仅用于定点攻击时，进行随机移动的半径")]
	public float Disturbance = 0;		//扰动范围
    #endregion

    GameObject mGroupParent;

    void Start()
    {
        // Throws if the node has no parent, since transform.parent is then null.
        mGroupParent = transform.parent.gameObject;
    }
	
    void Serialize()
    {
    }
}
