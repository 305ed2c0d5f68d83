/*
 * Each frame, after other updates have moved the finger, rotates the guide line to point from the
 * spot 24 units above the anchor origin toward the guide finger. The angle is clamped so the line
 * stays between nearly flat left and nearly flat right.
 */
using UnityEngine;

public class GuideHelp2Anim : MonoBehaviour
{

    public RectTransform guidefiger;

    public RectTransform guideline;

    public RectTransform _guideHelpRect;

    private float _preFigerPoxX = 0f;

    // Use this for initialization
    void Start()
    {

    }

    void LateUpdate()
    {
        Vector2 posSub = guidefiger.anchoredPosition - new Vector2(0f, 24f);

        float angle = Deal2CheckAngle(posSub);

        guideline.localEulerAngles = new Vector3(0f, 0f, angle - 90f);
    }

    private float Deal2CheckAngle(Vector2 sub)
    {
        if (sub.x != 0f || sub.y != 0f)
        {
            float _angle = 0f;

            // 57.29578 converts radians to degrees. Atan only covers -90 to 90, so 180 is added
            // when x is negative. For example, sub (-100, 100) gives -45 + 180 = 135, and a line
            // rotation of 45. When x is zero, y/x is infinite and the result is 90.
            _angle = Mathf.Atan(sub.y / sub.x) * 57.29578f;
            if (sub.x < 0)
            {
                _angle += 180f;
            }
            if (_angle >= 170)
            {
                _angle = 170f;
            }
            if (_angle <= 10)
            {
                _angle = 10f;
            }

            return _angle;
        }
        return 0f;
    }
}
