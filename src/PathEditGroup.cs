/*
 * Registers with SplineBuild on Start and, when asked, builds an NPPath through
 * SplineBuildMath.InterpolateCR from this object, Slice and MinInterpolateDist.
 */
using UnityEngine;

public class PathEditGroup : MonoBehaviour 
{
    #region 可序列化部分
    //页面可调整的参数：
    public int Slice = 4;
	public float MinInterpolateDist = 0.2f;
    #endregion

	public NPPath BuildNPPath()
	{
        return SplineBuildMath.InterpolateCR(gameObject, Slice, MinInterpolateDist);
	}

    void Start()
    {
        SplineBuild.Singleton.RegisterPathObj(this);
    }


    void Serialize()
    {

    }
    void Deserialize()
    {
    }
}
