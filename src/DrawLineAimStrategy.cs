/*
 * Drag-to-aim input. The first held frame inside the allowed screen band fixes a base point. Later
 * frames turn the drag vector into an aim angle and a strength rate for the arrow line, and
 * release shoots if a valid angle was set. Short drags hide the line. A release without a valid
 * angle may arm a guide timer that later opens the guide animation.
 */
using UnityEngine;
using Dalmevia;

public class DrawLineAimStrategy:IAimStrategy
{
    private float _maxDistance;

    public DrawLineAimStrategy(BallMgr ballMgr, ArrowLine arrowLine, AimStrategyArgs args)
        : base(ballMgr,arrowLine, args)
    {
        // The screen diagonal in pixels, used to scale the drag thresholds.
        _maxDistance = (float)System.Math.Sqrt(
            Screen.width * Screen.width + Screen.height * Screen.height);
    }

    public override void Touch2Shoot(bool isTouching)
    {
        if (isTouching)
        {
            // Without a live arrow line the touch is dropped.
            if (_arrowLine == null || _arrowLine.isDestroyed)
            {
                _ballMgr.SetGamingSceneTouchingState(false);
                return;
            }
            if (Input.GetMouseButton(0))
            {
                Vector3 newPostion = Input.mousePosition;
                // Only touches whose y lies strictly between TopRateLimit and DownRateLimit can
                // aim. Outside that band the line is hidden.
                if (newPostion.y > _AimArgs.TopRateLimit && newPostion.y < _AimArgs.DownRateLimit)
                {
                    bool showLine = true;
                    // Vector3.zero means no base point has been taken for this drag yet.
                    if (_basePostion == Vector3.zero)
                    {
                        _basePostion = newPostion;
                        _arrowLine.ReSetMaxSuperAimState();
                        _arrowLine.setLineRendererPos(0, _ballMgr.GetScreenToWorldPoint(_basePostion)); //设置第一个点
                        showLine = false;
                        isMoved = false;
                    }
                    else
                    {
                        bool showRoundLine = true;
                        Vector3 subPos = newPostion - _basePostion;
                        float touchDistance = Vector3.Distance(_basePostion, newPostion);
                        // A drag shorter than 5% of the diagonal cancels aiming and hides the
                        // line.
                        if (touchDistance < 0.05f * _maxDistance)
                        {
                            _isReadyAngle = false;
                            _arrowLine.transform.gameObject.SetActive(false);
                            showRoundLine = false;
                            showLine = false;
                        }

                        if (showRoundLine)
                        {
                            isMoved = true;
                            _arrowLine.setLineRendererPos(1, _ballMgr.GetScreenToWorldPoint(newPostion)); //设置第二个点
                            // The rate reaches 1 at 20% of the diagonal. On a 1920x1080 screen the
                            // diagonal is about 2203, so a 220-pixel drag gives about 0.5.
                            _tempRate = touchDistance/(0.2f*_maxDistance) >= 1.0f ? 1.0f :
                                touchDistance/(0.2f*_maxDistance);

                            _isReadyAngle = true;
                            _aimZ = Deal2CheckAngle(subPos);

                            V.UIModule().GetPanel<MGamePanel>().CloseGuideAnim();
                            // 关闭引导动画
                        }
                    }

                    if (showLine)
                    {
                        _arrowLine.transform.gameObject.SetActive(true);
                        _arrowLine.transform.position = _ballMgr.ballCountUIPosition;
                        _arrowLine.ShowMySelf(_aimZ, _AimArgs.ViewHeight, _tempRate);
                    }
                }
                else
                {
                    _isReadyAngle = false;
                    _arrowLine.transform.gameObject.SetActive(false);
                }
            }
            else
            {
                // The button has been released. If there is no valid angle and PlayChallengeTrack
                // is below 10, a guide timer is created, or restarted if the finger had moved.
                if (_isReadyAngle == false || !(_aimZ >= 10.0f && _aimZ <= 170.0f))
                {
                    if (V.ArchiveModule<MArchiveModule>().PlayChallengeTrack < 10)
                    {
                        if (_guideTimeCounter == null)
                        {
                            _guideTimeCounter = new VTimer(_guideTimeRate);
                        }
                        else
                        {
                            if (isMoved)
                            {
                                _guideTimeCounter.SetTimer(_guideTimeRate);
                            }
                        }
                    }
                }
                _arrowLine.transform.gameObject.SetActive(false);
                // Clearing the base point makes the next press start a new drag.
                _basePostion = Vector3.zero;
                isMoved = false;
                _ballMgr.SetGamingSceneTouchingState(false);
            }
        }
        else
        {
            // Deal2CheckAngle returns either 0 or a value in 10..170, so this check fails only
            // when _aimZ is 0.
            if (_isReadyAngle && _aimZ >= 10.0f && _aimZ <= 170.0f)
            {
                _ballMgr.ShootBall(_aimZ,this);
                _aimZ = 0;
                _isReadyAngle = false;
                _basePostion = Vector3.zero;
                _guideTimeCounter = null;
            }
            else
            {
                if (V.ArchiveModule<MArchiveModule>().PlayChallengeTrack < 10)
                {
                    // While not touching, IsExpired(false) is polled on each call. On expiry the
                    // guide opens once and the timer is dropped.
                    if (_guideTimeCounter != null && _guideTimeCounter.IsExpired(false))
                    {
                        V.UIModule().GetPanel<MGamePanel>().OpenGuideAnim();
                        _guideTimeCounter = null;
                    }
                }
            }
        }
    }
}
