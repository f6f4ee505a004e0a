/*
 * Projects its parent's ground-plane position onto a tilted display plane each LateUpdate, and
 * adds a short hop on request. The hop raises this transform along a sine arc over jumpPeriod
 * seconds. Meanwhile its children are offset down by the same height, divided by this transform's
 * y scale. When the hop ends, the children are put back at the local positions recorded in Awake.
 */
using UnityEngine;

public class PositionAligner : MonoBehaviour
{
    private Transform parent;
    private bool jumping;
    private float jumpRatio;

    private const float jumpHeight = 0.5f;// i don't know what height is this
    private const float jumpPeriod = 0.2f;

    private Vector3[] childLocalPositions;

    private void Awake()
    {
        parent = transform.parent.transform;
        childLocalPositions = new Vector3[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
            childLocalPositions[i] = transform.GetChild(i).transform.localPosition;
    }

    void LateUpdate()
    {
        transform.position = GetPlanePosition(parent.position);
        transform.rotation = Quaternion.Euler(0f, -parent.rotation.y, 0f);

        if (jumping) {
            // jumpRatio runs from 0 to 1 over 0.2 s; at 0.1 s the sine is 1, giving the full 0.5
            // height.
            jumpRatio += Time.deltaTime / jumpPeriod;
            if (jumpRatio > 1f) {
                jumping = false;
                jumpRatio = 0f;
                AlignChildJumpPositions(Vector3.zero);
            }
        }

        // Checked after the reset, so the frame on which the hop ends applies no height.
        if (jumpRatio > 0f) {
            ApplyJumpHeight();
        }
    }

    public void Jump()
    {
        jumping = true;
        jumpRatio = 0f;
    }

    private void ApplyJumpHeight()
    {
        float delta = Mathf.Sin(jumpRatio * Mathf.PI) * jumpHeight;
        transform.Translate(0f, delta, 0f);
        AlignChildJumpPositions(new Vector3(0f, -delta, 0f));
    }

    private void AlignChildJumpPositions(Vector3 disp)
    {
        // Converts the offset into the children's local units using this transform's y scale.
        disp.y /= transform.localScale.y;
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).localPosition = childLocalPositions[i] + disp;
    }

    public static Vector3 GetPlanePosition(Vector3 flatPosition)
    {
        // z is split into height and depth by the tilt's sine and cosine. GetFlatPosition inverts
        // it: with y = z·sinA and z' = z·cosA, z'·cosA + y·sinA = z·(cos²A + sin²A) = z.
        return new Vector3(flatPosition.x, flatPosition.z * Utils.sinA, flatPosition.z * Utils.cosA);
    }

    public static Vector3 GetFlatPosition(Vector3 planePosition)
    {
        return new Vector3(planePosition.x, 0, planePosition.z * Utils.cosA + planePosition.y * Utils.sinA);
    }
}
