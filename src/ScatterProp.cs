/*
 * A prop that redirects a ball touching it. A falling ball is pushed back upward with its
 * horizontal direction kept and a ±5° jitter. A rising ball gets a random upward angle. An edge
 * contact destroys the prop.
 */
using UnityEngine;
using Dalmevia;

public class ScatterProp : BaseProp
{
    public ScatterProp(int row, int column, BaseBlockMgr baseBlockMgr, GamingScene scene) : base(10013, row, column, (int)EntityType.ScatterProp, baseBlockMgr, scene)
    {
    }

    protected override void OnTriggerEnter2D(Collider2D obj)
    {
        base.OnTriggerEnter2D(obj);
        if (obj.gameObject.layer != (int)VLayer.Edge)
        {
            Ball ball = (this.ownerScene as GamingScene).ballMgr.GetEntityByGameObjectID<Ball>(obj.gameObject.GetInstanceID());
            _isTouch = true;
            if (ball != null)
            {
                Vector2 preSpeed = ball.rigidbody2D.velocity;
                V.AudioModule().Play(_rowData.hitaudio);

                if (preSpeed.y < 0)
                {
                    // For a velocity of (2,-2), atan(-1) gives -45°, and the force (cos, -sin) at
                    // about -45° points up-right, mirroring the vertical part. A straight fall of
                    // (0,-1) gives -90°, which means a push straight up.
                    float rotate = Mathf.Atan(preSpeed.y / preSpeed.x) * Mathf.Rad2Deg;
                    if (preSpeed.x < 0)
                    {
                        rotate += 180.0f;
                    }

                    // Velocity is cleared first, so the new force alone sets the direction.
                    ball.rigidbody2D.velocity = Vector2.zero;

                    float newRotate = (rotate + Random.Range(-5.0f, 5.0f)) * Mathf.Deg2Rad;
                    ball.rigidbody2D.AddForce(new Vector2(Mathf.Cos(newRotate) * ball.rowData.speed, -Mathf.Sin(newRotate) * ball.rowData.speed));
                }
                else
                {
                    ball.rigidbody2D.velocity = Vector2.zero;

                    // Any angle from 0 to 180 degrees, so the push never points downward.
                    float newRotate = Random.Range(0.0f, 180.0f);
                    float rotate = newRotate * Mathf.Deg2Rad;
                    ball.rigidbody2D.AddForce(new Vector2(Mathf.Cos(rotate) * ball.rowData.speed, Mathf.Sin(rotate) * ball.rowData.speed));
                }
                if (_scaleCount < 0)
                {
                    _scaleCount = 3;
                }
            }
            else
            {
                Debug.LogError("散射道具获取的不是球？");
            }
        }
        else
        {
            DoDestroy();
        }
    }

    public override void UpdateRowState()
    {
        _propExist--;
        base.UpdateRowState();
    }
}
