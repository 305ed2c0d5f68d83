/*
 * Draws the aim guide as child sprites stretched into segments along a path traced by repeated 2D
 * circle casts that reflect off colliders. InitGameObject fills the sprite slots, and
 * ReSetMaxSuperAimState needs them filled before it picks 2 or 4 bounces and tints the segments.
 * ShowMySelf casts from the object's position, collects impact points, then sizes, places and
 * rotates one sprite per segment.
 */
using System.Collections.Generic;
using UnityEngine;
using Dalmevia;
public class ArrowLine : BounceEntity
{
    private BlockRowData _rowData;
    private LineRenderer _MLineRenderer;
    /// <summary>
    /// 圆形碰撞区域的半径
    /// </summary>
    const float circleRadius = 0.08f;

    /// <summary>
    /// Slot 0 holds the segment from the start point to the first impact, and slots 1 to 3 hold the
    /// segments between consecutive impacts; slots are filled by child name in InitGameObject.
    /// </summary>
    private SpriteRenderer[] _spriteRenderers = new SpriteRenderer[4];

    /// <summary>
    /// Maximum number of impact points ShowMySelf collects: 2 normally, 4 in the super-aim case.
    /// </summary>
    private int _maxTrack = 2;



    public ArrowLine(GamingScene scene) : base(0, 0, scene)
    {
        _rowData = V.SheetData<BlockSheetData>().GetRowData(10021);
        if (_rowData != null)
        {
            LoadGameObject(_rowData.resPath);
        }
    }

    protected override void InitGameObject()
    {
        base.InitGameObject();
        if (asyncGameObject != null)
        {
            asyncGameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
            _MLineRenderer = asyncGameObject.GetComponent<LineRenderer>();

            SpriteRenderer[] childSpriteRenderers = asyncGameObject.GetComponentsInChildren<SpriteRenderer>(true);
            for (int i = 0; i < childSpriteRenderers.Length; i++)
            {
                if (childSpriteRenderers[i].gameObject.name == "arrow_sprite")
                {
                    _spriteRenderers[0] = childSpriteRenderers[i];
                }
                else if (childSpriteRenderers[i].gameObject.name == "refraction_02")
                {
                    _spriteRenderers[1] = childSpriteRenderers[i];
                }
                else if (childSpriteRenderers[i].gameObject.name == "refraction_03")
                {
                    _spriteRenderers[2] = childSpriteRenderers[i];
                }
                else if (childSpriteRenderers[i].gameObject.name == "refraction_04")
                {
                    _spriteRenderers[3] = childSpriteRenderers[i];
                }
            }

            for (int i = 0; i < _spriteRenderers.Length; i++)
            {
                if (_spriteRenderers[i] != null)
                {
                    // Tiled mode lets ShowMySelf set size to lengthen a segment by repeating the
                    // texture; position and rotation are zeroed so ShowMySelf's placements start
                    // from the parent.
                    _spriteRenderers[i].drawMode = SpriteDrawMode.Tiled;
                    _spriteRenderers[i].transform.localPosition = Vector3.zero;
                    _spriteRenderers[i].transform.localRotation = Quaternion.identity;
                }
                else
                {
                    Debug.Log(_rowData.key + " ArrowLine 缺少线的精灵");
                }
            }
        }
    }

    public override void DoDestroy()
    {
        transform.gameObject.SetActive(true);
        transform.eulerAngles = Vector3.zero;
        _rowData = null;
        _MLineRenderer = null;
        // A fresh empty array, so the next InitGameObject fills slots only from the newly loaded
        // object.
        _spriteRenderers = new SpriteRenderer[4];
        base.DoDestroy();
    }

    /// <summary>
    /// 控制线段的轨迹
    /// </summary>
    /// <param name="index"></param>
    /// <param name="pos"></param>
	public void setLineRendererPos(int index, Vector3 pos)
    {
		if (_MLineRenderer != null) {
			_MLineRenderer.SetPosition (index, pos);
		}
    }

    /// <summary>
    /// 设置线段的渲染状态
    /// </summary>
    /// <param name="state"></param>
    public void setLineRenderState(bool state)
    {
		if (_MLineRenderer != null) {
			_MLineRenderer.enabled = state;
		}
    }

    public void ReSetMaxSuperAimState()
    {
        // Super aim holds if any of the three checks is true and gives four bounces with gold
        // segments. Otherwise the trace gets two bounces and white segments, and slots 2 and 3 are
        // switched off; in the four-bounce case ShowMySelf decides whether slots 2 and 3 are
        // visible.
        bool isSuperAim = MM.MTimeModule().isInSuperAimState
            || V.ArchiveModule<MArchiveModule>().IsSuperAimPlayer()
            || V.ArchiveModule<MArchiveModule>().IsInSubscriptionState();

        if ( isSuperAim)
        {
            _maxTrack = 4;
        }
        else
        {
            _maxTrack = 2;
        }

        if (_maxTrack == 4)
        {
            for (int i = 0; i < 4; i++)
            {
                _spriteRenderers[i].color = new Color32(250,193,47,255);
            }
        }
        else
        {
            for (int i = 0; i < 4; i++)
            {
                _spriteRenderers[i].color = UnityEngine.Color.white;
            }

            for (int i = 2; i < 4; i++)
            {
                _spriteRenderers[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 展示瞄准线
    /// </summary>
    /// <param name="angle">瞄准的角度</param>
    /// <param name="height"></param>
    /// <param name="rate"></param>
    public void ShowMySelf(float angle, float height, float rate)
    {
        // With E at 1 the Lerp returns angle itself, so the line is set straight to the aim angle;
        // subtracting 90 turns the sprite, whose length runs along its local y axis, to face that
        // angle.
        float E = 1.0f;
        //采用Lerp做到角度旋转的缓动
        float angleZ = Mathf.Lerp(transform.eulerAngles.z, angle, E);
        this.transform.eulerAngles = new Vector3(0, 0, angleZ - 90);

        //计算一条射线方向
        Vector2 direction1 = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));

        Vector2 rayStart2 = new Vector2(transform.position.x, transform.position.y);

        Vector2 reflectDir = Vector2.zero;

        //反射射线1
        Ray2D reflectRay1 = new Ray2D(rayStart2, direction1);


        int index = 0;
        //存放射线回反射的第一个点，第二个点，第三个点...
        List<Vector2> rayPositionList = new List<Vector2>();
        // Each pass casts a circle of circleRadius up to 100 units against layers 8, 9 and 11. It
        // reflects the direction about the hit normal and restarts from hit.point plus normal
        // times radius, where the circle's centre sits at contact. A miss ends the trace early, so
        // the list can hold fewer than _maxTrack points.
        while (index < _maxTrack)
        {
            if (index == 0)
            {
                RaycastHit2D hit1 = Physics2D.CircleCast(reflectRay1.origin, circleRadius, reflectRay1.direction, 100.0f, 1 << 8 | 1 << 9 | 1 << 11);
                if (hit1.collider != null)
                {
                    reflectDir = Vector2.Reflect(reflectRay1.direction, hit1.normal);
                    Vector2 offsetV21 = GetOffsetVector2(hit1.normal, circleRadius);
                    reflectRay1 = new Ray2D(hit1.point + offsetV21, reflectDir);
                    rayPositionList.Add(hit1.point + offsetV21);
                    index++;
                }
                else
                {
                    break;
                }
            }
            else
            {
                RaycastHit2D hit1 = Physics2D.CircleCast(reflectRay1.origin, circleRadius, reflectRay1.direction, 100.0f, 1 << 8 | 1 << 9 | 1 << 11);
                if (hit1.collider != null)
                {
                    reflectDir = Vector2.Reflect(reflectRay1.direction, hit1.normal);
                    Vector2 offsetV21 = GetOffsetVector2(hit1.normal, circleRadius);
                    reflectRay1 = new Ray2D(hit1.point + offsetV21, reflectDir);
                    rayPositionList.Add(hit1.point + offsetV21);
                    index++;
                    // Only impacts after the first end the trace on layer 9; a first hit on that
                    // layer still reflects.
                    if (hit1.collider.gameObject.layer == 9)//打到有砖块有球的地方就停止
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            if (index >= _maxTrack)
            {
                break;
            }
        }
        // The first segment runs from the object's position to the first impact, using the full
        // distance without the radius trim applied to later segments.
        _spriteRenderers[0].size = new Vector2(0.05f, Vector2.Distance(rayPositionList[0],rayStart2));

        float targetHeight;
        for (int i = 1; i < rayPositionList.Count; i++)
        {
            // Width stays 0.05; length is the gap between consecutive impacts minus circleRadius,
            // and the sprite is anchored at the earlier point.
            _spriteRenderers[i].size = new Vector2(0.05f, Vector2.Distance(rayPositionList[i], rayPositionList[i - 1])- circleRadius);
            _spriteRenderers[i].transform.position = new Vector2(rayPositionList[i - 1].x, rayPositionList[i - 1].y);

            //计算该线段所指向的方向
            Vector2 temp_shootDirection = (rayPositionList[i] - rayPositionList[i - 1]);
            // Atan of y over x only spans -90 to 90 degrees, so 180 is added when x is negative:
            // for (-1, 1) Atan gives -45 and the result is 135. With x at 0 the division gives an
            // infinity and Atan yields plus or minus 90.
            float currentRoateAngle = Mathf.Atan(temp_shootDirection.y / temp_shootDirection.x) * Mathf.Rad2Deg;

            if (temp_shootDirection.x < 0)
                currentRoateAngle += 180;

            _spriteRenderers[i].transform.eulerAngles = new Vector3(0, 0, currentRoateAngle - 90);
        }

        if (_maxTrack == 4)
        {
            // Slots 2 and 3 are shown only when the trace produced that many impacts; e.g. 3
            // points shows slot 2 and hides slot 3.
            int count = Mathf.Min(rayPositionList.Count,4);
            for (int i = 2; i < 4; i++)
            {
                if (i<count)
                {
                    _spriteRenderers[i].gameObject.SetActive(true);
                }
                else
                {
                    _spriteRenderers[i].gameObject.SetActive(false);
                }
            }

        }


    }

    /// <summary>
    /// 温和的告知球，给点偏移量，别让射线在球球内部
    /// </summary>
    /// <param name="normal"></param>
    /// <param name="circle"></param>
    /// <returns></returns>
    private Vector2 GetOffsetVector2(Vector2 normal, float circle)
    {
        // Returns the normal scaled by the circle radius, which is the distance from the contact
        // point to the cast circle's centre.
        float offetX = 0.01f;
        float offetY = 0.01f;
        if (normal.x < 0)
        {
            offetX *= -1;
        }

        if (normal.y < 0)
        {
            offetY *= -1;
        }
        return new Vector2(normal.x * circle, normal.y * circle);
    }
}
