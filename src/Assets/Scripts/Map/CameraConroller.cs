/*
 * Follows the object named Player with a camera that trails it smoothly and stays inside a ground
 * rectangle. Start measures how much ground the screen shows by raycasting screen points onto the
 * GameManager ground plane, then pulls the limits inward so the view edges stay inside them. Each
 * LateUpdate clamps the target, moves a lagging point toward it and places the camera distance
 * units back on z.
 */
using UnityEngine;

public class CameraConroller : MonoBehaviour
{
    public float distance = 14f;
    public float shadowLerp = 0.1f;
    public bool ignoreLimits = false;
    public Rect limits = new Rect(0, 0, 50, 31);

    Transform target;
    Vector3 shadowTarget;
    Rect limit;

    void Awake()
    {
        target = GameObject.Find("Player").transform;
    }

    Vector3 Raycast(Vector2 screenPoint)
    {
        float rayDistance;

        Ray ray = Camera.main.ScreenPointToRay(screenPoint);
        Singleton<GameManager>.instance.groundPlane.Raycast(ray, out rayDistance);
        Vector3 position = ray.GetPoint(rayDistance);

        return PositionAligner.GetFlatPosition(position);
    }

    void Start()
    {
        Vector3 bottomLeft = Raycast(new Vector2(0, 0));
        Vector3 topRight = Raycast(new Vector2(Screen.width, 0));

        Vector3 center = Raycast(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
        Vector3 bottom = Raycast(new Vector2(Screen.width * 0.5f, Screen.height));

        // The rect covers x and z. Each side moves inward by the gap between the screen-centre hit
        // and an edge hit. For example, a centre hit at x 10 and a left hit at x 4 raise xMin by
        // 6.
        limit = Rect.MinMaxRect(
            limits.xMin + center.x - bottomLeft.x,
            limits.yMin + center.z - bottomLeft.z,
            limits.xMax - topRight.x + center.x,
            limits.yMax - bottom.z +center.z
        );


        Vector3 limited = LimitPosition(target.position);
        Vector3 shadow = PositionAligner.GetPlanePosition(limited);

        shadowTarget = shadow;

        transform.position = MakeDistance(shadowTarget);
    }

    // Update is called once per frame
    void LateUpdate()
    {
        Vector3 limited = LimitPosition(target.position);
        Vector3 shadow = PositionAligner.GetPlanePosition(limited);

        // The factor is shadowLerp times deltaTime, so 0.1 at 60 fps closes about 0.17% of the gap
        // per frame.
        shadowTarget = Vector3.Lerp(
            shadowTarget,
            shadow, 
            shadowLerp * Time.deltaTime);

        transform.position = MakeDistance(shadowTarget);
    }

    Vector3 LimitPosition(Vector3 value)
    {
        if (ignoreLimits) return value;
        value.x = Mathf.Clamp(value.x, limit.xMin, limit.xMax);
        value.z = Mathf.Clamp(value.z, limit.yMin, limit.yMax);
        return value;
    }

    Vector3 MakeDistance(Vector3 value)
    {
        value.Set(value.x, value.y, value.z - distance);
        return value;
    }
}
