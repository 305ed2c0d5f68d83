/*
 * Runs one ball's life. The constructor reads its sheet row for prefab and launch force, and
 * InitGameObject sets up a weightless, drag-free rigidbody whose collisions go to a handler
 * counting repeated vertical block hits and wall hits. ShootInGame only stores a launch, which the
 * next DoUpdate applies once. NeedToDown makes DoUpdate glide the ball to an aim point, after
 * which Deal2BallDie hands it to BallMgr and destroys it.
 */
using UnityEngine;
using Dalmevia;

public class Ball : BounceEntity
{
    private BallRowData _rowData;
    private SpriteRenderer _spriteRenderer;
    private CircleCollider2D _ccollider2D;
    private Rigidbody2D _rigidBody2D;
    private Animation _animation;
    private VCollision2DDivertor _collision2DDivertor;
    /// <summary>
    /// 球的弹射力度
    /// </summary>
    private float _force;
    /// <summary>
    /// 射击球的向量，
    /// </summary>
    private Vector2 _shootForce = Vector2.zero;
    /// <summary>
    /// 射出球的起点位置
    /// </summary>
    private Vector2 _shootPosition = Vector2.zero;

    private Vector2 _aimPosition;
    /// <summary>
    /// 判断该球是不是要下坠了
    /// </summary>
    private bool _isDownBall;
    /// <summary>
    /// 判断是不是额外奖励的球还是在游戏对局过程中射出的球
    /// </summary>
    private bool _isNewBall;

    private BallMgr _ballMgr;
    /// <summary>
    /// 检测连续反弹墙壁个数
    /// </summary>
    private int wallCounter;
    /// <summary>
    /// 检查连续垂直撞击砖块
    /// </summary>
    private int blockCounter;
    /// <summary>
    /// 当前球的反射状态
    /// </summary>
    private bool _isReboundedBall;
    /// <summary>
    /// 是否需要射击
    /// </summary>
    bool _needToShoot;
    /// <summary>
    /// 是否可以触碰到 copy 道具
    /// </summary>
    private bool isCanTouchCopyProp = true;
    /// <summary>
    /// 是否可以碰到反射道具
    /// </summary>
    private bool isCanTouchReboundProp = true;

    private BallState _ballState;

    public BallState ballState
    {
        get
        {
            return _ballState;
        }
    }

    public Ball(GameScene scene, BallMgr ballMgr, int key, bool isNewBall, BallState state) : base(0, 0, scene)
    {
        _ballMgr = ballMgr;
        _isNewBall = isNewBall;
        _ballState = state;
        // Copy balls start unable to take the copy prop, so TouchCopyProp returns false for them
        // until Reset2NormalBall.
        if (ballState == BallState.copyball)
        {
            isCanTouchCopyProp = false;
        }

        _rowData = V.SheetData<BallSheetData>().GetRowData(key);

        if (_rowData != null)
        {
            LoadGameObject(_rowData.resPath);
            _force = _rowData.speed;
        }
    }

    public BallRowData rowData
    {
        get
        {
            return _rowData;
        }
    }

    public Rigidbody2D rigidbody2D
    {
        get
        {
            return _rigidBody2D;
        }
    }
    /// <summary>
    /// 是否为额外奖励的球
    /// </summary>
    public bool isNewBall
    {
        get
        {
            return _isNewBall;
        }
    }

    protected override void InitGameObject()
    {
        base.InitGameObject();
        if (asyncGameObject != null)
        {
            // Starts on the losingarea layer and moves to the ball layer only when a shot is
            // applied in DoUpdate.
            asyncGameObject.layer = (int)GameLayer.losingarea;
            _rigidBody2D = asyncGameObject.GetComponent<Rigidbody2D>();
            _ccollider2D = asyncGameObject.GetComponent<CircleCollider2D>();
            if (_rigidBody2D != null)
            {
                _rigidBody2D.mass = 0.01f;
                _rigidBody2D.gravityScale = 0;
                _rigidBody2D.drag = 0;
                _rigidBody2D.angularDrag = 0;
                if (_isNewBall)//如果是额外的球，则需要给默认向下的速度，这个要修改
                {
                    // Extra balls get a downward velocity of twice the launch force, e.g. force 5
                    // gives (0, -10).
                    _rigidBody2D.velocity = new Vector2(0, -2 * _force);
                }
            }
            else
            {
                Debug.LogError("这个球球没有设置刚体！");
            }

            _animation = asyncGameObject.GetComponent<Animation>();
            if (_animation == null)
            {
                Debug.LogError("这个球球没有设置Animation！");
            }

            if (_ccollider2D != null)
            {
                // The divertor component forwards this collider's enter events to the handler;
                // DoDestroy removes it so a later init does not stack a second one.
                _collision2DDivertor = _ccollider2D.gameObject.AddComponent<VCollision2DDivertor>();
                _collision2DDivertor.onCollisionEnter2D += _collision2DDivertor_onCollisionEnter2D;
            }
        }
    }

    private void _collision2DDivertor_onCollisionEnter2D(Collision2D obj)
    {
        // Any non-wall contact breaks the wall streak. Block contacts with exactly zero x velocity
        // count toward a vertical streak, and sideways motion resets it. On the fourth in a row
        // the hit block's number is set to 0, which through BaseBlock.number destroys it and
        // scores.
        if (obj.gameObject.layer != (int)GameLayer.lineup)//撞到的不是墙壁
        {
            wallCounter = 0;
            if (obj.gameObject.layer == (int)GameLayer.block)
            {
                if (rigidbody2D.velocity.x == 0)//垂直方向运动的时候
                {
                    blockCounter++;
                }
                else//水平方向运动的时候
                {
                    blockCounter = 0;
                }

                if (blockCounter >= 4)//连续碰撞砖块4次，一般是垂直运动造成的
                {
                    blockCounter = 0;
                    //直接转成0即可
                    Debug.Log("垂直运动，直接销毁。");
                    BaseBlock block = ((GamingScene)ownerScene).blockMgr.GetEntityByTransform<BaseBlock>(obj.transform);
                    if (block != null)
                    {
                        block.number = 0;
                    }
                }
            }
        }
        else
        {
            wallCounter++;
            // After two or more consecutive wall contacts, a vertical speed under 1 in size gets a
            // small push away from zero: vy 0.5 gets +0.1, while vy 0 or -0.5 gets -0.1. A fully
            // stopped ball is left alone.
            if (wallCounter >= 2)
            {
                Vector2 velocity = rigidbody2D.velocity;
                if (velocity == Vector2.zero)
                {
                    return;
                }
                if (velocity.y > 0 && velocity.y < 1)
                {
                    rigidbody2D.AddForce(new Vector2(0, 0.1f));
                }
                else if (velocity.y <= 0 && velocity.y > -1)
                {
                    rigidbody2D.AddForce(new Vector2(0, -0.1f));
                }
            }
        }
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        // A descending ball is kept off the ball layer and still, and moves 6 times deltaTime of
        // the remaining distance each frame (a tenth at 60 fps). It is recycled once within 0.05
        // units, or at once if it has no game object.
        if (_isDownBall)
        {
            if (asyncGameObject != null)
            {
                _rigidBody2D.gameObject.layer = (int)GameLayer.losingarea;
                _rigidBody2D.velocity = Vector2.zero;
                asyncGameObject.transform.position = Vector3.Lerp(asyncGameObject.transform.position, _aimPosition, Time.deltaTime * 6);
                if (Vector2.Distance(asyncGameObject.transform.position, _aimPosition) < 0.05f)
                {
                    Deal2BallDie();
                }
            }
            else
            {
                Deal2BallDie();
            }
        }

        //在每一帧控制球的撞击方向和撞击后的停留
        if (_needToShoot && _rigidBody2D != null)
        {
            // The stored shot is applied in one frame: the ball is moved to the launch point, put
            // on the ball layer and pushed once with AddForce, and the flag is cleared so later
            // frames do not push again.
            _rigidBody2D.gameObject.transform.position = _shootPosition;
            _rigidBody2D.gameObject.layer = (int)GameLayer.ball;
            _rigidBody2D.AddForce(_shootForce);
            _animation.Play();
            _needToShoot = false;
        }
    }

    public override void DoDestroy()
    {
        _isDownBall = false;
        _isNewBall = false;
        _needToShoot = false;
        if (!transform.gameObject.activeSelf)
        {
            transform.gameObject.SetActive(true);
        }
        if (spriteRenderer != null)
        {
            // Restores the default sprite from the ball atlas, keyed by the prefab name with path
            // prefix and extension removed, and clears any tint.
            string key = rowData.resPath.Replace("bundle_resources/assets/vmodels/balls/ball_", string.Empty).Replace(".prefab", string.Empty);
            spriteRenderer.sprite = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Ball_Atlas.ToString(), key);
            spriteRenderer.color = Color.white;
        }

        if (_collision2DDivertor != null)
        {
            _collision2DDivertor.onCollisionEnter2D -= _collision2DDivertor_onCollisionEnter2D;
            GameObject.Destroy(_collision2DDivertor);
            _collision2DDivertor = null;
        }

        if (_rigidBody2D != null)
        {
            _rigidBody2D.velocity = Vector2.zero;
            _rigidBody2D.gameObject.transform.localRotation = Quaternion.identity;
            _rigidBody2D.gameObject.layer = (int)GameLayer.losingarea;
            _rigidBody2D = null;
        }

        if (_animation != null)
        {
            //这个是关键步骤，否则旋转的角度不会还原
            _animation.Stop();
            _animation = null;
            asyncGameObject.transform.rotation = Quaternion.identity;
        }

        base.DoDestroy();
    }

    public void ShootInGame(float angle, Vector2 shootPosition)
    {
        _needToShoot = true;
        _shootPosition = shootPosition;
        // angle is in degrees; the force is the unit direction times _force, e.g. 0 degrees with
        // force 5 gives (5, 0).
        float angle1 = angle * Mathf.Deg2Rad;
        _shootForce.x = Mathf.Cos(angle1) * _force;
        _shootForce.y = Mathf.Sin(angle1) * _force;
    }

    public void NeedToDown(bool isFirstBall, Vector2 aimPosition)
    {
        // Takes the ball out of play at once (losingarea layer, zero velocity, animation stopped)
        // and lets DoUpdate move it to aimPosition.
        if (_rigidBody2D != null)
        {
            _rigidBody2D.gameObject.layer = (int)GameLayer.losingarea;
            _rigidBody2D.velocity = Vector2.zero;
        }

        _isDownBall = true;
        _aimPosition = aimPosition;

        if (_animation != null)
        {
            _animation.Stop();
        }
    }

    public void Deal2BallDie()
    {
        // The recycle check runs before DoDestroy, which clears _isNewBall and would otherwise
        // route extra balls to the shooting-ball check; the isDestroyed guard keeps a second call
        // from destroying twice.
        if (_isNewBall)
        {
            _ballMgr.CheckAdditionalBallRecycle(this);
        }
        else
        {
            _ballMgr.CheckShootingBallRecycle(this);
        }

        if (!isDestroyed)
        {
            DoDestroy();
        }
    }

    #region 反射道具和copy道具相关
    /// <summary>
    /// 反射相关
    /// </summary>
    public bool isRebounding
    {
        get
        {
            return _isReboundedBall;
        }
    }

    /// <summary>
    /// 获得反射道具,并开启反射
    /// </summary>
    public void TouchReboundProp()
    {
        if (isCanTouchReboundProp)
        {

        }
    }

    /// <summary>
    /// 取消反射状态
    /// </summary>
    public void CanCelRebouding()
    {
        asyncGameObject.layer = (int)GameLayer.ball;
        _isReboundedBall = false;
    }

    public bool TouchCopyProp()
    {
        // One-shot: the first call returns true and blocks later ones until Reset2NormalBall
        // re-enables it.
        if (isCanTouchCopyProp)
        {
            isCanTouchCopyProp = false;
            return true;
        }
        return false;
    }

    public void Reset2NormalBall()
    {
        // Returns a copy or other special ball to normal: state, default atlas sprite, white tint,
        // and both prop flags re-enabled.
        _ballState = BallState.normal;
        string key = rowData.resPath.Replace("bundle_resources/assets/vmodels/balls/ball_", string.Empty).Replace(".prefab", string.Empty);
        spriteRenderer.sprite = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Ball_Atlas.ToString(), key);
        spriteRenderer.color = Color.white;
        isCanTouchCopyProp = true;
        isCanTouchReboundProp = true;
    }

    #endregion
}
