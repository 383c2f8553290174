using UnityEngine;

public class ItemBuilder : MonoBehaviour {
    public enum Shape
    {
        Round
    }

    [Tooltip("构建对象")]
    public GameObject Go;
    
    [Tooltip("构建形状")]
    public Shape shape;
     
    public bool Build;

    [Tooltip("数量")]
    public int Num = 8;

    [Tooltip("距离")]
    public int Dist = 5;
    // Update is called once per frame
    void Update()
    {//动态构建场景实体
        // Acts as a one-shot button: it is cleared before building, so one tick builds once.
        if (Build)
        {
            Build = false;
            BuildShape(shape);
        }
    }
    void BuildShape(Shape shape)
    {
        switch (shape)
        {
            case Shape.Round:
                int i;
                // Clones Go in a ring of radius Dist around Go's position, parented to this
                // object, evenly spaced: Num 8 gives 45°, Num 7 about 51.4°.
                for (i = 0; i < Num; i++)
                {
                    Vector3 pos = PolarProjection(Go.transform.position, Dist, (360f / Num) * i);
                    GameObject go = Instantiate(Go, pos, Go.transform.rotation) as GameObject;
                    go.transform.parent = transform;
                }
                break;
        }
    }

    //实现极坐标的转换（该物体坐标，从中心到边的距离，角度）
    Vector3 PolarProjection(Vector3 source, float dist, float angle)
    {
        // An angle of 0 points along +z and 90 along +x. The height is kept from source.
        float x = source.x + dist * Mathf.Sin(angle * Mathf.Deg2Rad);
        float z = source.z + dist * Mathf.Cos(angle * Mathf.Deg2Rad);
        return new Vector3(x, source.y, z);
    }
}
