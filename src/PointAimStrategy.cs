/*
 * Turns mouse or touch input into an aim angle and a shot for BallMgr. While the button is held
 * inside the screen band between the two limits, the angle from the launch point's screen position
 * to the pointer is smoothed and shown on the arrow line. Releasing with an angle from 10 to 170
 * calls ShootBall with this strategy. An unusable release restarts a guide timer for players with
 * fewer than 10 plays, and the guide animation opens when that timer expires.
 */
using UnityEngine;
using Dalmevia;
using DG.Tweening;
using System;

public class PointAimStrategy : IAimStrategy
{
    public PointAimStrategy(BallMgr ballMgr, ArrowLine arrowLine, AimStrategyArgs args) : base(ballMgr,arrowLine,args)
    {
    }

    public override void Touch2Shoot(bool isTouching)
    {
        if (isTouching)
        {
            // Without an arrow line there is nothing to aim with, so the touch is dropped.
            if (_arrowLine == null || _arrowLine.isDestroyed)
            {
                _ballMgr.SetGamingSceneTouchingState(false);
                return;
            }
            if (Input.GetMouseButton(0))
            {
                var worldPos = Input.mousePosition;
                if (worldPos.y > _AimArgs.TopRateLimit && worldPos.y < _AimArgs.DownRateLimit)
                {
                    // The base point is captured once per press; Vector3.zero marks it as unset
                    // and is restored on release.
                    if (_basePostion == Vector3.zero)
                    {
                        _arrowLine.ReSetMaxSuperAimState();
                        _basePostion = _ballMgr.GetBaseBallWorldPosition();
                    }

                    Vector2 v = worldPos - _basePostion;
                    _isReadyAngle = true;
                    float tempAngle = Deal2CheckAngle(v);
                    // Jitter filter: a change over 0.5 is applied at once and clears the buffer,
                    // while smaller changes are buffered and, once five are held, the oldest
                    // becomes the aim. With aim 45 and readings 45.2, 45.3, 45.1, 45.4 and 45.2, a
                    // sixth reading sets the aim to 45.2.
                    if (Mathf.Abs(tempAngle - _aimZ) > 0.5f)
                    {
                        _aimZ = tempAngle;
                        _aimZList.Clear();
                    }
                    else
                    {
                        if (_aimZList.Count < 5)
                        {
                            _aimZList.Add(tempAngle);
                        }
                        else
                        {
                            _aimZ = _aimZList[0];
                            _aimZList.RemoveAt(0);
                            _aimZList.Add(tempAngle);
                        }
                    }
                    V.UIModule().GetPanel<MGamePanel>().CloseGuideAnim();
                    _arrowLine.transform.gameObject.SetActive(true);
                    _arrowLine.transform.position = _ballMgr.ballCountUIPosition;
                    _arrowLine.ShowMySelf(_aimZ,_AimArgs.ViewHeight,_tempRate);
                }
                else
                {
                    // Outside the band the aim is not ready, so releasing there will not shoot.
                    _isReadyAngle = false;
                    _arrowLine.transform.gameObject.SetActive(false);
                }
            }
            else
            {
                // The button is released while the scene still flags touching; an unusable angle
                // starts or restarts the guide timer.
                if (!_isReadyAngle || _aimZ < 10f || _aimZ > 170f)
                {
                    if (V.ArchiveModule<MArchiveModule>().PlayChallengeTrack < 10)
                    {
                        if (_guideTimeCounter == null)
                        {
                            _guideTimeCounter = new VTimer(_guideTimeRate);
                        }
                        else
                        {
                            _guideTimeCounter.SetTimer(_guideTimeRate);
                        }
                    }
                }
                if (isTouching)
                {
                    // Ends the press, so the next frame takes the not-touching branch, where the
                    // shot fires.
                    _basePostion = Vector3.zero;
                    _arrowLine.transform.gameObject.SetActive(false);
                    _ballMgr.SetGamingSceneTouchingState(false);
                }
            }
        }
        else
        {
            if (_isReadyAngle && _aimZ >= 10f && _aimZ <= 170f)
            {
                // After shooting, the angle, the ready flag and the base point are reset so one
                // release shoots only once.
                _ballMgr.ShootBall(_aimZ, this);
                _aimZ = 0;
                _isReadyAngle = false;
                _basePostion = Vector3.zero;
            }
            else if (V.ArchiveModule<MArchiveModule>().PlayChallengeTrack < 10)
            {
                if (_guideTimeCounter != null)
                {
                    if (_guideTimeCounter.IsExpired(false))
                    {
                        V.UIModule().GetPanel<MGamePanel>().OpenGuideAnim();
                        // The timer is cleared, so the guide opens once and waits for the next
                        // unusable release.
                        _guideTimeCounter = null;
                    }
                }
            }
        }
    }
}
