/*
 * Runs the ball side of a round: it launches balls along an aim angle, tracks them while they
 * bounce, gathers them on the bottom line and keeps the count the label shows. An aim strategy,
 * picked from the archived control type, turns touch into ShootBall calls, and ShootBallOneByOne
 * then spawns one ball per interval kept in ShootBallArgs. Balls report back through DownBall,
 * KillOneBall and the recycle checks; when the last shooting and bonus ball is in, the round ends
 * with events through BallMgrEventProxy. Deal2ClearAllMsg and the RestartGame overloads reset
 * everything for a new or replayed round.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Assertions;
using DG.Tweening;

namespace Dalmevia
{
    /// <summary>
    /// 小球,注意小球与箭头位置的对应
    /// </summary>
    public class BallMgr : VLogic
    {
        #region 球球系统

        /// <summary>
        /// Sheet row key of the current ball skin; it selects the ball size and is passed to every
        /// ball created here.
        /// </summary>
        private int _ballKey;
        private float _ballSize;
        /// <summary>
        /// _arrowBall marks the launch point between shots, _downBall the spot where the first
        /// returning ball landed; both are hidden marker balls that are rebuilt on a skin change.
        /// </summary>
        private Ball _arrowBall;
        private Ball _downBall;
        private ArrowLine _arrowLine;
        //所有球球的实体
        private List<BounceEntity> _allBallEntityList = new List<BounceEntity>();
        //所有射出去的球球
        private List<Ball> _allShootingBallList = new List<Ball>();
        //所有另外加的球球
        private List<Ball> _additionalBallList = new List<Ball>();

        #endregion
        
        private GamingScene _gamingScene;
        private Transform _transform;

        private bool _isReady;
        /// <summary>
        /// Permanent ball count plus any active temporary balls; extra balls are kept apart in
        /// _extraBallsCount.
        /// </summary>
        private int _ballsCount;
        private Vector2 _downLinePosition;
        /// <summary>
        /// Where returning balls gather; Vector2.zero means no landing point has been chosen yet
        /// this shot, and DownBall relies on that.
        /// </summary>
        private Vector2 _aimPosition = Vector2.zero;
        /// <summary>
        /// Bottom-line point that the count label follows and that the next shot starts from.
        /// </summary>
        private Vector2 _ballCountUIPosition = Vector2.zero;

        protected ShootBallArgs _shootBallArgs = new ShootBallArgs();

        protected BallMgrEventProxy _eventProxy;
        
        //逻辑辅助
        private List<VLogic> _helperCompDriver = new List<VLogic>();
        //加速相关任务
        protected AddSpeedStrategy _speedStrategy;

        //瞄准策略
        protected IAimStrategy _aimStrategy;

        protected AddTempBallTextEffect _ballCountTextEffect;
        private int _extraBallsCount;
        private int _tempAddBallCount = 0;
        /// <summary>
        /// -1 means no temporary balls are active; otherwise it is the number of rounds left before
        /// they are taken back.
        /// </summary>
        private int _tempAddBallTurns = -1;
        private int _ctrlType;
        
        /// <summary>
        /// Order matters: the arrow line and both marker balls are created before the aim strategy,
        /// because the strategy is handed the arrow line and later calls use both markers.
        /// </summary>
        public BallMgr(Transform parent, GamingScene scene,BallMgrEventProxy eventProxy)
        {
            _eventProxy = eventProxy;
            
            _speedStrategy = new APlanAddSpeedStrategy();
            _speedStrategy.onChangeTimeScale += _eventProxy.NotifyChangeTimeScale;

            _ballCountTextEffect = new AddTempBallTextEffect();
            _ballCountTextEffect.onUpdateTextEffect += UpdateAddBallTextEffect;
            _helperCompDriver.Add(_ballCountTextEffect);
            
            //初始化默认的一个小球信息
            _ballKey = 10001;
            _ballSize = V.SheetData<BallSheetData>(string.Empty).GetRowData(_ballKey).standSize;
            _gamingScene = scene;
            // Bottom of the camera view raised by offsetY; with a view height of 16 and an offset
            // of 2, the line sits at y = -6.
            _downLinePosition = new Vector2(0, -_gamingScene.gamingCamera.view_Rect.height / 2 + _gamingScene.offsetY);
            _transform = new GameObject("BallMgr").transform;
            _transform.SetParent(parent);
            _transform.position = _downLinePosition;
            
            _arrowLine = new ArrowLine(scene);
            _arrowLine.transform.SetParent(_transform);
            _arrowLine.transform.gameObject.SetActive(false);
            _helperCompDriver.Add(_arrowLine);
            
            CreateBaseBall();

            // The archive subscriptions below keep the skin and the strategy in sync until
            // DoDestroy removes them.
            NotifyChangeAimStrategy(V.ArchiveModule<MArchiveModule>().BallMgrCtrl);
            
            //关注小球变化的key
            V.ArchiveModule<MArchiveModule>().onChangePrecentBallKey += OnUpdateBallKey;
            //关注严格模式的变化
            V.ArchiveModule<MArchiveModule>().onBallMgrCtrlChange += NotifyChangeAimStrategy;
        }

        public void UpdateUIMessage()
        {
            UpdateBallsUIMessage(_ballsCount, _extraBallsCount, _ballCountUIPosition);
        }

        private void UpdateBallsUIMessage(int ballCount,int extraBallCount, Vector2 position)
        {
            _eventProxy.NotifyChangeBallPositionUI(ballCount,extraBallCount, position);
        }

        #region 公开数据

        public bool isReady
        {
            get { return _isReady; }
        }

        public int ballsCount
        {
            get
            {
                return _ballsCount;
            }
        }

        public Vector2 ballCountUIPosition
        {
            get
            {
                return _ballCountUIPosition;
            }
        }
        
        #endregion

        /// <summary>
        /// Helpers (text effect, arrow line, markers) update first, then each live ball. Destroyed
        /// balls are pruned here rather than at the point where they are destroyed.
        /// </summary>
        public override void DoUpdate()
        {
            for (int i = 0; i < _helperCompDriver.Count; i++)
            {
                if (!_helperCompDriver[i].isDestroyed)
                {
                    _helperCompDriver[i].DoUpdate();
                }
            }
            
            for (int i = 0, length = _allBallEntityList.Count; i < length; i++)
            {
                // Removing shifts the next item into slot i, so the index and the cached length
                // both step back to avoid skipping an item or reading past the end.
                if (_allBallEntityList[i].isDestroyed)
                {
                    _allBallEntityList.RemoveAt(i);
                    i--;
                    length--;
                    continue;
                }
                _allBallEntityList[i].DoUpdate();
            }
        }

        public override void DoLateUpdate()
        {
            base.DoLateUpdate();

            // Touch is only turned into aiming or shooting once the scene is ready.
            if (_gamingScene.isReady)
            {
                _aimStrategy.Touch2Shoot(_gamingScene.isTouching);
            }
            
            if (_shootBallArgs.isShooting)
            {
                ShootBallOneByOne();
            }

            // Checked again after ShootBallOneByOne, so the speed strategy only updates while no
            // balls are being emitted and resumes in the same frame that emission stops.
            if (!_shootBallArgs.isShooting)
            {
                _speedStrategy.DoUpdate();
            }
        }
        
        /// <summary>
        /// Unsubscribes from the archive first so its events cannot reach this manager any more,
        /// then clears all balls, destroys the helpers and finally the root object that parents
        /// every ball.
        /// </summary>
        public override void DoDestroy()
        {
            //移除消息系统
            MArchiveModule archiveModule = V.ArchiveModule<MArchiveModule>();
            if (archiveModule != null)
            {
                archiveModule.onChangePrecentBallKey -= OnUpdateBallKey;
                archiveModule.onBallMgrCtrlChange -= NotifyChangeAimStrategy;
            }
            Deal2ClearAllMsg();
            
            for (int i = 0; i < _helperCompDriver.Count; i++)
            {
                if (!_helperCompDriver[i].isDestroyed)
                {
                    _helperCompDriver[i].DoDestroy();
                }
            }
            
            UnityEngine.Object.DestroyObject(_transform.gameObject);
            base.DoDestroy();
        }

        #region 公开接口
        
        /// <summary>
        /// Starts a shot. The number to emit is permanent plus extra balls, and DoLateUpdate does
        /// the launching through ShootBallOneByOne.
        /// </summary>
        public void ShootBall(float angle, IAimStrategy aimStrategy = null)
        {
            //不是同一种策略频繁切换产生的消息让踢出去
            if (_aimStrategy != aimStrategy)
            {
                // Only the current strategy may shoot: a call from a replaced strategy throws, and
                // so does one that leaves the argument at its null default while a strategy is
                // set.
                throw new InvalidOperationException();
            }
            
            // Reset so that the first ball to land this shot chooses the gathering point in
            // DownBall.
            _aimPosition = Vector3.zero;

            _isReady = false;
            _speedStrategy.BeginTiming();
            
            //删除上一次的进度信息
            _shootBallArgs.SetBeginShoot(angle, _ballsCount + _extraBallsCount);
            _eventProxy.NotifyChangeShootState(true, true);

            // One-time report on the very first shot; the archive flag is then cleared so it never
            // repeats.
            if (V.ArchiveModule<MArchiveModule>().MFirstShootBall)
            {
                MagicSDKUtil.MagicUMSetPlayerLevel(6);
                V.ArchiveModule<MArchiveModule>().MFirstShootBall = false;
            }
        }

        #region 射击小球

        /// <summary>
        /// Launches at most one ball per frame, spaced by game time. The remaining count starts at
        /// the total and is decreased before each launch, so a total of 3 gives 2, 1 and 0 (three
        /// balls); the fourth tick reaches -1, which stops emission and hides the launch marker.
        /// </summary>
        private void ShootBallOneByOne()
        {
            _shootBallArgs.AddShootTimeClock(Time.deltaTime);
            
            
            // Being ready while emitting means the shot was cut short, so emission stops here.
            if (isReady)
            {
                _shootBallArgs.SetStopShoot();
                Debug.LogError("Error");
                return;
            }
            if (_shootBallArgs.shootTimeClock >= _shootBallArgs.nextShootTime)
            {
                _shootBallArgs.ReduceShootedBallCount();
                _shootBallArgs.SetNextShootTime();
                if (_shootBallArgs.shootedBallCount >= 0)
                {
                    Ball ball = new Ball(_gamingScene, this, _ballKey, false, BallState.normal);
                    ball.transform.SetParent(_transform);
                    _allBallEntityList.Add(ball);
                    _allShootingBallList.Add(ball);
                    ball.ShootInGame(_shootBallArgs.shootAngle,_ballCountUIPosition);
                }
                else
                {
                    //停止发射
                    _shootBallArgs.SetStopShoot();
                    _arrowBall.transform.gameObject.SetActive(false);
                }
                
                //触发UI更新信息
                if (_shootBallArgs.shootedBallCount > _ballsCount)
                {
                    UpdateBallsUIMessage(_ballsCount, _shootBallArgs.shootedBallCount - ballsCount, _ballCountUIPosition);
                }
                else
                {
                    UpdateBallsUIMessage(_shootBallArgs.shootedBallCount, 0, _ballCountUIPosition);
                }
            }
        }
        #endregion

        #region 加球相关

        /// <summary>
        /// 加额外的球球
        /// </summary>
        /// <param name="num"></param>
        public void AddExtraBallsCount(int num)
        {
            // Replaces the extra count rather than adding to it; the extras join the total only at
            // the next ShootBall.
            _extraBallsCount = num;
            UpdateBallsUIMessage(_ballsCount, _extraBallsCount, _ballCountUIPosition);
        }

        public int tempAddBallCount
        {
            get
            {
                return _tempAddBallCount;
            }
        }

        /// <summary>
        /// Adds count balls for turns rounds. It is refused while temporary balls are already
        /// active, for a count of zero or less, and during a shot. Each OnRecycleAllBall takes one
        /// turn off: with count 5 and turns 2, _ballsCount drops by 5 after the second full
        /// recycle. Turns of zero or less leave the balls in place until Deal2ClearAllMsg.
        /// </summary>
        public bool AddTempBalls(int count,int turns)
        {
            if (_tempAddBallCount > 0 || count <= 0 || _shootBallArgs.isShooting)
            {
                return false;
            }

            _tempAddBallCount = count;
            _tempAddBallTurns = turns;
            
            ShowAddBallAnimation();
            _ballCountTextEffect.BeginShowEffect(_ballsCount,count);

            // Holds isReady false for one second so the add animation can play out; the callback
            // sets it back to true.
            _isReady = false;
            V.CallBackModule().AddCallBack(1f, (args) =>
            {
                //加1秒的延迟时间，等移动移走
                _isReady = true;
            }, new object[0]); 
            
            _ballsCount += count;
            Debug.Log("加球后的数量为 = " + _ballsCount);
            return true;
        }
        
        private void ShowAddBallAnimation()
        {
            AddBallEffect effect = new AddBallEffect();
            effect.transform.position = new Vector3(_ballCountUIPosition.x,_ballCountUIPosition.y,-2);
            _gamingScene.AddEffect(effect);
            
            // Ten yoyo loops is an even count, so the pulse ends back at normal scale.
            _arrowBall.transform.DOScale(new Vector3(1.25f, 1.25f, 1),0.06f).SetLoops(10,LoopType.Yoyo).SetDelay(0.2f); //球球加球动画 
        }

        /// <summary>
        /// Called by the text effect with the intermediate count it is animating, so the label
        /// ticks up towards the new total.
        /// </summary>
        private void UpdateAddBallTextEffect(int precount)
        {
            UpdateBallsUIMessage(precount, _extraBallsCount, _ballCountUIPosition);
        }

        /// <summary>
        /// Counts down only while temporary balls are active (turns above zero). When the turns
        /// reach zero, their count is taken back and the state returns to the -1 sentinel.
        /// </summary>
        private void RemoveAddTempBall()
        {
            if (_tempAddBallTurns > 0)
            {
                _tempAddBallTurns--;
                //该回收临时的球球
                if (_tempAddBallTurns <= 0)
                {
                    _ballsCount -= _tempAddBallCount;
                    _tempAddBallCount = 0;
                    _tempAddBallTurns = -1;
                    Debug.Log("回收临时的球球");
                }
            }
        }

        #endregion

        #region 新增球球系统

        #region 踢出+down下新球

        /// <summary>
        /// Creates an uncollected bonus ball at point. It is flagged as new, so DownBall only stops
        /// it, and it joins the permanent count only when RecycleNewBall calls it in.
        /// </summary>
        public void AddNewBall(Vector2 point, bool downBall = true)
        {
            Ball ball = new Ball(_gamingScene, this, _ballKey, true, BallState.normal);
            ball.transform.SetParent(_transform);
            ball.transform.position = point;
            _allBallEntityList.Add(ball);
            _additionalBallList.Add(ball);
        }

        #endregion
        
        /// <summary>
        /// Spawns a duplicate ball already in flight from point. It sits in the shooting list, so
        /// the round does not end until it also returns.
        /// </summary>
        public void CopyOneBall(Vector2 point, float angle)
        {
            Ball ball = new Ball(_gamingScene, this, _ballKey, false, BallState.copyball);
            ball.transform.SetParent(_transform);
            ball.transform.position = point;
            ball.ShootInGame(angle,point);
            _allBallEntityList.Add(ball);
            _allShootingBallList.Add(ball);
        }
        
        //一个球死去
        public void KillOneBall(Ball ball)
        {
            // Removes a ball for good. Once no shooting ball is left and emission has finished,
            // the round closes as in CheckShootingBallRecycle.
            _allShootingBallList.Remove(ball);
            ball.DoDestroy();
            if (_allShootingBallList.Count == 0 && _shootBallArgs.isShooting == false)
            {
                //没有球了
                if (!_arrowBall.transform.gameObject.activeSelf)
                {
                    // No ball landed to set a gathering point, so the launch marker goes to the
                    // centre of the bottom line, half a ball above it.
                    _aimPosition = _downLinePosition + new Vector2(0,_ballSize / 2);
                    _arrowBall.transform.position = _aimPosition;
                    _arrowBall.transform.gameObject.SetActive(true);
                }
                _ballCountUIPosition = _aimPosition;
                if (_additionalBallList.Count > 0)
                {
                    // Bonus balls still out are called to the gathering point; the round then ends
                    // through CheckAdditionalBallRecycle once they are all in.
                    RecycleNewBall(_aimPosition);
                }
                else
                {
                    OnRecycleAllBall();
                }
            }
        }
        
        /// <summary>
        /// 有一个新球准备recycle了
        /// </summary>
        public void DownBall(Ball ball)
        {
            // Ignored between shots and for null. New bonus balls are only stopped, while a normal
            // ball either sets the gathering point or is sent to it.
            if(isReady || ball == null) return;
            //校正小球的位置
            CorrectDownBallPosition(ball);
            if (ball.isNewBall)
            {
                //暂时这样，需要第一个球完全碰撞结束再进行加速运动
                ball.rigidbody2D.velocity = Vector2.zero;
                return;
            }
            
            // The first normal ball to land picks the gathering point at its own x. Landing at x =
            // 1.3 with the line at y = -8 and a size of 0.4 gives (1.3, -7.8); later balls reuse
            // that point.
            if (!_downBall.transform.gameObject.activeSelf && _aimPosition == Vector2.zero)
            {
                //坐标纠正
                _aimPosition = new Vector2(ball.asyncGameObject.transform.position.x, _downLinePosition.y + _ballSize / 2);
                _downBall.transform.position = _aimPosition;
                _downBall.transform.gameObject.SetActive(true);
            }
            ball.NeedToDown(false, _aimPosition);
        }

        /// <summary>
        /// Puts the ball's visual object on the bottom line, with its centre half a ball above it,
        /// so every landing sits at the same height.
        /// </summary>
        private void CorrectDownBallPosition(Ball ball)
        {
            if (ball.asyncGameObject != null)
            {
                var pos = ball.asyncGameObject.transform.position;
                pos.y = _downLinePosition.y + _ballSize / 2;
                ball.asyncGameObject.transform.position = pos;
            }
        }

        /// <summary>
        /// Runs when a shooting ball has come back. For the last one, the launch marker moves to
        /// the landing marker (or to the label position if no ball landed) and the landing marker
        /// is hidden; then bonus balls are called in or the round ends.
        /// </summary>
        public void CheckShootingBallRecycle(Ball ball)
        {
            _allShootingBallList.Remove(ball);
            if (_allShootingBallList.Count == 0)
            {
                // The label moves to the gathering point, which becomes the start of the next
                // shot.
                _ballCountUIPosition = _aimPosition;
                if (_downBall.transform.gameObject.activeSelf)
                {
                    _arrowBall.transform.position = _downBall.transform.position;
                }
                else
                {
                    _arrowBall.transform.position = _ballCountUIPosition;
                }
                _arrowBall.transform.gameObject.SetActive(true);
                _downBall.transform.gameObject.SetActive(false);
                
                if (_additionalBallList.Count > 0)
                {
                    RecycleNewBall(_aimPosition);
                }
                else
                {
                    OnRecycleAllBall();
                }
            }
        }

        public void CheckAdditionalBallRecycle(Ball ball)
        {
            // Ends the round once the last called-in bonus ball has been removed.
            _additionalBallList.Remove(ball);
            if (_additionalBallList.Count == 0)
            {
                OnRecycleAllBall();
            }
        }

        #endregion

        /// <summary>
        /// Round end. One turn is taken off temporary balls first, so the label and the listeners
        /// get the final count; then all balls are reported recycled and shooting is reported
        /// stopped.
        /// </summary>
        private void OnRecycleAllBall()
        {
            RemoveAddTempBall();
            
            UpdateBallsUIMessage(_ballsCount,_extraBallsCount, _ballCountUIPosition);
            _eventProxy.NotifyRecycledAllBall();
            _eventProxy.NotifyChangeShootState(false, true);
        }

        /// <summary>
        /// Each bonus ball sent to the gathering point adds one to the permanent count right away,
        /// before it arrives.
        /// </summary>
        private void RecycleNewBall(Vector2 aimPosition)
        {
            if (_additionalBallList.Count > 0)
            {
                for (int i = 0,length = _additionalBallList.Count; i < length; i++)
                {
                    _additionalBallList[i].NeedToDown(false, aimPosition);
                    _ballsCount++;
                }
            }
        }
        
        #region 回收球球

        /// <summary>
        /// 回收所有的球球
        /// </summary>
        public void RecycleAllBall()
        {
            // Recalls every ball at once; it does nothing between shots.
            if (isReady)
            {
                return;
            }
            
            // Stopping emission means balls not yet launched are never spawned.
            _shootBallArgs.SetStopShoot();

            // If a landing point is already set, the launch marker takes it and the label follows
            // on x only; otherwise the marker returns to the label position.
            if (_downBall.transform.gameObject.activeSelf)
            {
                _aimPosition = _downBall.transform.position;
                _arrowBall.transform.position = _downBall.transform.position;
                _arrowBall.transform.gameObject.SetActive(true);
                _downBall.transform.gameObject.SetActive(false);
                _ballCountUIPosition.x = _arrowBall.transform.position.x;
            }
            else
            {
                _arrowBall.transform.position = _ballCountUIPosition;
                _aimPosition = _ballCountUIPosition;
                _arrowBall.transform.gameObject.SetActive(true);
                _downBall.transform.gameObject.SetActive(false);
            }

            // The label shows zero while the recalled balls are on their way.
            UpdateBallsUIMessage(0, 0, _ballCountUIPosition);
            
            for (int i = 0,length = _allShootingBallList.Count; i < length; i++)
            {
                // Destroyed balls are skipped; live ones are sent to the gathering point.
                if (!_allShootingBallList[i].isDestroyed)
                {
                    _allShootingBallList[i].NeedToDown(false,_aimPosition);
                }
            }
        }
        #endregion

        #region 瞄准策略

        /// <summary>
        /// Type 1 builds the line-drawing strategy and turns on the arrow line's rendering; any
        /// other value builds the point strategy and turns it off. Both get the touch band's pixel
        /// limits and the view height. The previous strategy is dropped, so a ShootBall that still
        /// comes from it throws.
        /// </summary>
        private void NotifyChangeAimStrategy(int type)
        {
            _ctrlType = type;
            if (_ctrlType == 1)
            {
                _aimStrategy = new DrawLineAimStrategy(this,_arrowLine,new AimStrategyArgs(TopRateLimit(),DownRateLimit(),_gamingScene.gamingCamera.view_Rect.height));
                if (_arrowLine != null)
                {
                    _arrowLine.setLineRenderState(true);
                }
            }
            else
            {
                _aimStrategy = new PointAimStrategy(this,_arrowLine,new AimStrategyArgs(TopRateLimit(),DownRateLimit(),_gamingScene.gamingCamera.view_Rect.height));
                if (_arrowLine != null)
                {
                    _arrowLine.setLineRenderState(false);
                }
            }
            _aimStrategy.UpdatePlayCount(V.ArchiveModule<MArchiveModule>().PlayChallengeTrack);
        }

        #endregion

        #region 皮肤切换检测

        /// <summary>
        /// Applies a skin change. The size is re-read and both marker balls are rebuilt with the
        /// new key, keeping their positions and visibility.
        /// </summary>
        private void OnUpdateBallKey(int key)
        {
            if (_ballKey != key)
            {
                _ballKey = key;
                _ballSize = V.SheetData<BallSheetData>(string.Empty).GetRowData(_ballKey).standSize;
                
                // A missing or destroyed marker leaves no state to copy, so the markers are only
                // rebuilt, hidden.
                if (_arrowBall == null || _arrowBall.isDestroyed || _downBall == null || _downBall.isDestroyed)
                {
                    Debug.LogError("some error happen in OnUpdateBallKey");
                    CreateBaseBall();
                    return;
                }

                //获取皮肤更新后的相关信息
                bool arrowActice = _arrowBall.gameobject.activeSelf;
                bool downActive = _downBall.gameobject.activeSelf;
                var v1 = _arrowBall.transform.position;
                var v2 = _downBall.transform.position;
                
                CreateBaseBall();
                
                _arrowBall.transform.position = v1;
                _arrowBall.transform.gameObject.SetActive(arrowActice);
                _downBall.transform.position = v2;
                _downBall.transform.gameObject.SetActive(downActive);
            }
            else
            {
                Debug.Log("不需要切换皮肤");
            }
        }

        /// <summary>
        /// Destroys and unregisters the old markers, then creates new ones and adds them to the
        /// helper list so DoUpdate and DoDestroy drive them. On the first call the markers are
        /// null, and List.Remove simply finds nothing.
        /// </summary>
        private void CreateBaseBall()
        {
            if (_arrowBall != null && !_arrowBall.isDestroyed)
            {
                _arrowBall.DoDestroy();
            }
            _helperCompDriver.Remove(_arrowBall);
            
            if (_downBall != null && !_downBall.isDestroyed)
            {
                _downBall.DoDestroy();
            }
            _helperCompDriver.Remove(_downBall);
            
            
            _arrowBall = CreateTAGBall("BallShooter");
            _helperCompDriver.Add(_arrowBall);
            
            _downBall = CreateTAGBall("BallDowner");
            _helperCompDriver.Add(_downBall);
        }
        
        private Ball CreateTAGBall(string name)
        {
            Ball ball = new Ball(_gamingScene, this, _ballKey, false, BallState.normal);
            ball.transform.SetParent(_transform);
            ball.transform.gameObject.layer = 0;
            // Markers start hidden; the manager activates and positions them when needed.
            ball.transform.gameObject.SetActive(false);

            return ball;
        }

        #endregion


        #region 对战局数操作

        /// <summary>
        /// Common reset for a round: clears everything, reapplies the archived skin, then shows
        /// only the launch marker at the centre of the recomputed bottom line. The ball count stays
        /// 0 until an overload sets it.
        /// </summary>
        protected void RestartGame()
        {
            Deal2ClearAllMsg();
            
            MArchiveModule archiveModule = V.ArchiveModule<MArchiveModule>();
            OnUpdateBallKey(archiveModule.PrecentBallKey);
            
            _isReady = true;

            AutoSetActive<Ball>(_arrowBall, true);
            AutoSetActive<Ball>(_downBall, false);

            _downLinePosition = new Vector2(0, -_gamingScene.gamingCamera.view_Rect.height / 2 + _gamingScene.offsetY);
            _transform.position = _downLinePosition;
            // The launch point is the line centre raised by half a ball, so the ball rests on the
            // line.
            _ballCountUIPosition = _downLinePosition + new Vector2(0, _ballSize / 2);
            _arrowBall.transform.position = _ballCountUIPosition;
            
            _aimStrategy.UpdatePlayCount(V.ArchiveModule<MArchiveModule>().PlayChallengeTrack);
        }
        
        /// <summary>
        /// 回档一局
        /// 外部调用这个方法时，是不适合调用AddElaseBall的，即加收益球
        /// </summary>
        /// <param name="ballsCount"></param>
        public void RestartGame(int ballsCount)
        {
            RestartGame();
            _ballsCount = ballsCount;
            UpdateBallsUIMessage(_ballsCount, _extraBallsCount, _ballCountUIPosition);
        }

        public void RestartGame(int ballsCount, float positionX)
        {
            // Like RestartGame(int), but also restores the launch point's x so the replayed round
            // starts where the saved one did.
            RestartGame();
            _ballsCount = ballsCount;
            _ballCountUIPosition.x = positionX;
            _arrowBall.transform.position = _ballCountUIPosition;
            UpdateBallsUIMessage(_ballsCount, _extraBallsCount, _ballCountUIPosition);
        }

        public void Deal2BackLastStep(int ballsCount, float positionX)
        {
            // Saved because RestartGame zeroes the extra count through Deal2ClearAllMsg; it is put
            // back only when it is positive.
            int tempExtral = _extraBallsCount;
            RestartGame();
            if (tempExtral > 0)
            {
                _extraBallsCount = tempExtral;
            }
            
            _ballsCount = ballsCount;
            _ballCountUIPosition.x = positionX;
            _arrowBall.transform.position = _ballCountUIPosition;
            UpdateBallsUIMessage(_ballsCount, _extraBallsCount, _ballCountUIPosition);
        }

        public void Deal2UpdateGameUIInfo()
        {
            // The second flag is true only when no temporary balls are active.
            _eventProxy.NotifyChangeShootState(false, _tempAddBallCount <= 0);
            UpdateBallsUIMessage(_ballsCount, _extraBallsCount, _ballCountUIPosition);
        }

        /// <summary>
        /// 推进到下一层
        /// </summary>
        public void prepareNextLine()
        {
            // Makes the manager ready for the next shot and empties the tracking lists without
            // destroying the balls. The aim point goes back to the not-chosen sentinel.
            _isReady = true;
            
            _aimPosition = Vector2.zero;

            _allShootingBallList.Clear();
            _additionalBallList.Clear();
            _speedStrategy.ResetState();
            _aimStrategy.ResetTimeCounter();
            
            UpdateBallsUIMessage(_ballsCount, _extraBallsCount, _ballCountUIPosition);
        }

        #endregion

        /// <summary>
        /// Full reset used by RestartGame and DoDestroy. It zeroes counts and positions, stops
        /// emission and destroys every ball entity, which the next DoUpdate prunes from the list.
        /// The arrow line and markers are hidden but not destroyed, and both strategies are reset.
        /// </summary>
        public void Deal2ClearAllMsg()
        {
            _isReady = false;

            _ballsCount = 0;
            
            _ballCountUIPosition = Vector2.zero;
            _aimPosition  = Vector2.zero;
            _shootBallArgs.ResetAllParams();

            _extraBallsCount = 0;
            _tempAddBallTurns = -1;
            _tempAddBallCount = 0;
            _allShootingBallList.Clear();
            _additionalBallList.Clear();

            for (int i = 0, length = _allBallEntityList.Count; i < length; i++)
            {
                if (!_allBallEntityList[i].isDestroyed)
                {
                    _allBallEntityList[i].DoDestroy();
                }
            }
            
            AutoSetActive<ArrowLine>(_arrowLine,false);
            AutoSetActive<Ball>(_arrowBall,false);
            AutoSetActive<Ball>(_downBall,false);
            
            _aimStrategy.ResetShootArgs();
            _aimStrategy.ResetTimeCounter();
            _speedStrategy.ResetState();

            _eventProxy.NotifyChangeShootState(false, true);
            
            UpdateBallsUIMessage(0,0, _ballCountUIPosition);
        }

        private void AutoSetActive<T>(T entity,bool isActive) where T : BounceEntity
        {
            // Entities that are already destroyed are skipped, so their objects are not touched.
            if (!entity.isDestroyed)
            {
                entity.transform.gameObject.SetActive(isActive);
            }
        }
        #endregion

        public void SetGamingSceneTouchingState(bool state)
        {
            _gamingScene.isTouching = state;
        }

        /// <summary>
        /// Returns the label position converted to screen coordinates; PointAimStrategy compares it
        /// with the mouse's screen position.
        /// </summary>
        public Vector3 GetBaseBallWorldPosition()
        {
            return _gamingScene.gamingCamera.camera.WorldToScreenPoint(_ballCountUIPosition);
        }

        public Vector3 GetScreenToWorldPoint(Vector2 position)
        {
            return _gamingScene.gamingCamera.camera.ScreenToWorldPoint(position);
        }

        /// <summary>
        /// Turns screen rates into pixel heights for the touch band: for example, a rate of 0.2 on
        /// a 1920-pixel screen gives 384.
        /// </summary>
        public float TopRateLimit()
        {
            return _gamingScene.TopRate * Screen.height;
        }

        public float DownRateLimit()
        {
            return _gamingScene.DownRate * Screen.height;
        }

        /// <summary>
        /// Returns the first ball whose visual object or own transform object has this instance ID,
        /// cast to T. A ball of another type yields null, as does no match.
        /// </summary>
        public T GetEntityByGameObjectID<T>(int id) where T : BounceEntity
        {
            for (int i = 0,length = _allBallEntityList.Count; i < length; i++)
            {
                if (_allBallEntityList[i].asyncGameObject != null && _allBallEntityList[i].asyncGameObject.GetInstanceID() == id)
                {
                    return _allBallEntityList[i] as T;
                }
                
                if (_allBallEntityList[i].transform != null && _allBallEntityList[i].transform.gameObject.GetInstanceID() == id)
                {
                    return _allBallEntityList[i] as T;
                }
            }

            return null;
        }
    }
}
