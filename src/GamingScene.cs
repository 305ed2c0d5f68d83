/*
 * Runs a ball-and-block round. Enter sizes the play area from the GamingCamera, rebuilds the scene
 * builder, and creates the event proxies and ball manager, while StartGame or RestoreGame creates
 * the block manager. Events from the ball proxy drive the turn loop: recycling all balls ends the
 * turn, which either finishes the game or spawns the next block line. A block reaching the fail
 * line leads to FailedCheck, which offers a revive or ends the game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dalmevia;

public class GamingScene : GameScene
{
	protected GamingCamera _gamingCamera;

	protected Vector2 _uiRect;

	public bool isTouching;

	protected Dictionary<int, List<BaseBlock>> _row2BlockDict = new Dictionary<int, List<BaseBlock>>();

	protected BaseBBPSceneBuilder baseBBPSceneBuilder;

	protected BallMgr _ballMgr;

	protected BallMgrEventProxy _ballMgrEventProxy;

	protected BaseBlockMgr _blockMgr;

	protected BlockMgrEventProxy _blockMgrEventProxy;

	/// <summary>
	/// Set on the first block contact with the fail line, and while it is true later block contacts
	/// are ignored. ReviveGame and RestartGame clear it.
	/// </summary>
	protected bool _isFailing;

	/// <summary>
	/// -999 marks the offset as not yet computed, and offsetY then computes it lazily.
	/// </summary>
	private float _uiOffsetY = -999f;

	private IMES3DataCheck _mES3DataCheck = new MES3GaimgCheckStrategy(new BBPCoreDataAccess());

	public event Action<int> onUseProp;

	protected virtual void NotifyRecycleAllBalls()
	{
		// Runs the turn end with saveOnly false, so a new line is added unless the game ended.
		Deal2EndOfTurn();
	}

	protected virtual void NotifyChangeShootState(bool isBeginShoot, bool hasExtralBall)
	{
		if (isBeginShoot)
		{
			Debug.Log("OnShootBall");
			_blockMgr.CalculateCrashedScore(0, Vector3.zero, true);
		}
	}

	public GamingCamera gamingCamera => _gamingCamera;

	public Vector2 UI_Rect => _uiRect;

	public int gameSceneKey => sceneRowData.key;

	public bool isReady
	{
		get
		{
			if (_ballMgr == null || _blockMgr == null)
			{
				return false;
			}
			return _ballMgr.isReady && _blockMgr.isReady;
		}
	}

	public float TopRate
	{
		get;
		private set;
	}

	public float DownRate
	{
		get;
		private set;
	}

	public float offsetY
	{
		get
		{
			// A computed offset of 0 is above the marker, so it is cached and not recomputed.
			if (_uiOffsetY <= -999f)
			{
				_uiOffsetY = CalculateUIOffset();
			}
			return _uiOffsetY;
		}
	}

	/// <summary>
	/// Scales the play height into canvas units and splits the leftover canvas height into equal
	/// top and bottom margins m. When m lies between 150 and 240, the offset is the smaller of
	/// m-150 and 240-m, divided by pixel2WorldUnit times the canvas-to-screen ratio; otherwise it
	/// is 0. For example, canvas and screen both 1920 high with UI_Rect.y 1540 give m = 190 and
	/// min(40, 50) = 40, so pixel2WorldUnit 100 yields 0.4.
	/// </summary>
	private float CalculateUIOffset()
	{
		float offset = 0f;
		Vector2 sizeDelta = V.UIModule().GetPanel<MFirstLoadingPanel>().canvas.GetComponent<RectTransform>().sizeDelta;
		Vector2 uiSize = new Vector2(sizeDelta.x, UI_Rect.y * (sizeDelta.y / Screen.height));
		Vector2 topMargin = new Vector2(uiSize.x, (sizeDelta.y - uiSize.y) / 2f);
		Vector2 bottomMargin = new Vector2(uiSize.x, (sizeDelta.y - uiSize.y) / 2f);
		if (bottomMargin.y < 240f && topMargin.y > 150f)
		{
			float below240 = 240f - bottomMargin.y;
			float above150 = topMargin.y - 150f;
			offset = (above150 < below240 ? above150 : below240) / (gamingCamera.pixel2WorldUnit * (sizeDelta.y / Screen.height));
			Debug.Log("补偿偏差值为 ： " + offset);
		}
		return offset;
	}

	public override bool Enter(VSceneLoader loader, params object[] args_)
	{
		if (base.Enter(loader, args_))
		{
			_gamingCamera = GetCamera<GamingCamera>();
			_gamingCamera.transform.position = Vector3.zero;
			// UI_Rect is the camera view size multiplied by pixel2WorldUnit. CalculateUIOffset
			// reads it, so it must be set before the next line.
			_uiRect = new Vector2(_gamingCamera.view_Rect.width * _gamingCamera.pixel2WorldUnit, _gamingCamera.view_Rect.height * _gamingCamera.pixel2WorldUnit);
			_uiOffsetY = CalculateUIOffset();
			TopRate = _gamingCamera.GetTopOperateAreaPercent(offsetY);
			DownRate = _gamingCamera.GetDownOperateAreaPercent(offsetY);
			// Re-entering tears down the previous builder before a new one is made, because both
			// managers are built on its TF3DCanvas.
			if (baseBBPSceneBuilder != null && !baseBBPSceneBuilder.isDodestroyed)
			{
				baseBBPSceneBuilder.Dodestroy();
			}
			baseBBPSceneBuilder = new BaseBBPSceneBuilder(this);
			baseBBPSceneBuilder.Create3DCanvas(_gamingCamera.camera);
			baseBBPSceneBuilder.CreateRebounceWall(_gamingCamera.view_Rect, offsetY);
			// Proxies exist before CreateBallMgr, which hands _ballMgrEventProxy to the new
			// BallMgr; the handlers are then attached to that same proxy.
			_blockMgrEventProxy = new BlockMgrEventProxy();
			_ballMgrEventProxy = new BallMgrEventProxy();
			CreateBallMgr();
			_ballMgrEventProxy.onRecycledAllBall += NotifyRecycleAllBalls;
			_ballMgrEventProxy.onChangeShootState += NotifyChangeShootState;
			V.AudioModule().Play(10008);
			return true;
		}
		return false;
	}

	private void CheckAndBackupData()
	{
		// Any nonzero code from MErrorDefine opens the data error panel with that code.
		int iErrorCode = _mES3DataCheck.CheckAndBackupES3Data();
		if (iErrorCode != 0)
		{
			V.UIModule().OpenPanel<MDataErrorPanel>(true, null, new MDataErrorPanel.ErrorCode(iErrorCode));
		}
	}

	public BallMgr ballMgr => _ballMgr;

	public BallMgrEventProxy GetBallMgrEventProxy => _ballMgrEventProxy;

	public BaseBlockMgr blockMgr => _blockMgr;

	public BlockMgrEventProxy GetBlockMgrEventProxy => _blockMgrEventProxy;

	protected void CreateBlockMgr(BlockMgrType type, int key)
	{
		// Every onUseProp subscriber is cleared whenever a block manager is replaced.
		this.onUseProp = null;
		if (_blockMgr != null && !_blockMgr.isDestroyed)
		{
			DestroyBlockMgr();
		}
		_blockMgr = BounceFactory.TryCreateBlockMgrByType(type, baseBBPSceneBuilder.TF3DCanvas, this, key, _blockMgrEventProxy);
	}

	protected void DestroyBlockMgr()
	{
		if (_blockMgr != null)
		{
			if (!_blockMgr.isDestroyed)
			{
				_blockMgr.DoDestroy();
			}
			_blockMgr = null;
		}
	}

	protected void CreateBallMgr()
	{
		if (_ballMgr != null && !ballMgr.isDestroyed)
		{
			_ballMgr.DoDestroy();
		}
		_ballMgr = new BallMgr(baseBBPSceneBuilder.TF3DCanvas, this, _ballMgrEventProxy);
	}

	protected void DestroyBallMgr()
	{
		if (_ballMgr != null)
		{
			if (!_ballMgr.isDestroyed)
			{
				_ballMgr.DoDestroy();
			}
			_ballMgr = null;
		}
	}

	public bool isFailing => _isFailing;

	public void EntityContactFailLine(Collider2D collider)
	{
		// Balls (flying or not) that touch the fail line are dropped. A block contact starts the
		// fail check only once, until _isFailing is reset.
		if (collider.gameObject.layer == (int)GameLayer.ball || collider.gameObject.layer == (int)GameLayer.losingarea)
		{
			_ballMgr.DownBall(_ballMgr.GetEntityByGameObjectID<Ball>(collider.gameObject.GetInstanceID()));
		}
		if (collider.gameObject.layer == (int)GameLayer.block && !_isFailing)
		{
			_isFailing = true;
			FailedCheck(collider.gameObject.transform);
		}
	}

	public void EntityContactReboundLine(Collision2D collision)
	{
		if (collision.gameObject.layer == 15)
		{
			_ballMgr.GetEntityByGameObjectID<Ball>(collision.gameObject.GetInstanceID()).CanCelRebouding();
		}
	}

	public override void DoUpdate()
	{
		// The base step updates cameras and effects first, then the ball manager runs, then the
		// block manager.
		base.DoUpdate();
		if (_ballMgr != null && !_ballMgr.isDestroyed)
		{
			_ballMgr.DoUpdate();
		}
		if (_blockMgr != null && !_blockMgr.isDestroyed)
		{
			_blockMgr.DoUpdate();
		}
	}

	public override void DoFixedUpdate()
	{
		base.DoFixedUpdate();
		if (_ballMgr != null && !_ballMgr.isDestroyed)
		{
			_ballMgr.DoFixedUpdate();
		}
		if (_blockMgr != null && !_blockMgr.isDestroyed)
		{
			_blockMgr.DoFixedUpdate();
		}
	}

	public override void DoLateUpdate()
	{
		base.DoLateUpdate();
		if (_ballMgr != null && !_ballMgr.isDestroyed)
		{
			_ballMgr.DoLateUpdate();
		}
		if (_blockMgr != null && !_blockMgr.isDestroyed)
		{
			_blockMgr.DoLateUpdate();
		}
	}

	public override void DoOnGUI()
	{
		base.DoOnGUI();
		if (_ballMgr != null && !_ballMgr.isDestroyed)
		{
			_ballMgr.DoOnGUI();
		}
		if (_blockMgr != null && !_blockMgr.isDestroyed)
		{
			_blockMgr.DoOnGUI();
		}
	}

	public override void DoDestroy()
	{
		// Managers and effects are destroyed before the builder whose canvas they use, and the
		// base scene is torn down last.
		DestroyBallMgr();
		DestroyBlockMgr();
		DestroyAllEffect();
		if (baseBBPSceneBuilder != null)
		{
			baseBBPSceneBuilder.Dodestroy();
		}
		baseBBPSceneBuilder = null;
		base.DoDestroy();
	}

	public virtual bool StartGame(BlockMgrType type, int key)
	{
		CreateBlockMgr(type, key);
		return RestartGame();
	}

	public virtual bool RestartGame()
	{
		if (_blockMgr != null && _ballMgr != null)
		{
			DestroyAllEffect();
			Deal2ClearAllMsg();
			_isFailing = false;
			// The block manager restarts first because its return value sets the ball rebound
			// count for the ball manager.
			int ballReboundNum = _blockMgr.RestartGame();
			_ballMgr.RestartGame(ballReboundNum);
			_ballMgr.prepareNextLine();
			return true;
		}
		// Without both managers the round cannot start, so the game panel closes and the home
		// panel opens.
		CloseGameAndToHomePanel();
		return false;
	}

	public virtual void RestoreGame(BlockMgrType type, int key)
	{
		CreateBlockMgr(type, key);
		Back2LastStep();
	}

	/// <summary>
	/// With saveOnly true a caller can run the turn-end step without spawning a new line.
	/// </summary>
	protected virtual void Deal2EndOfTurn(bool saveOnly = false)
	{
		bool isEnd = false;
		_blockMgr.Deal2EndOfTurn(gameSceneKey, out isEnd);
		if (isEnd)
		{
			Deal2FinishedGame();
		}
		if (!isEnd && !saveOnly)
		{
			CreateNextLine();
		}
	}

	protected virtual void CreateNextLine(params object[] args)
	{
		_blockMgr.CreateNextLineBlocks();
		_ballMgr.prepareNextLine();
	}

	protected virtual void FailedCheck(Transform transform)
	{
		Debug.Log("游戏失败！");
		isTouching = false;
		// A revive is offered only when ReviveState is at least 1, a "gift" reward ad is available
		// and the "incentive_ad" switch is on. _isFailing stays set until the panel's callback
		// runs ReviveGame.
		if (_blockMgr.ReviveState >= 1 && MagicSingleton<SDKManager>.Instance.HasRewardAd("gift") && MagicSingleton<SDKManager>.Instance.SwitchState("incentive_ad"))
		{
			V.UIModule().OpenPanel<MRevivePanel>(false, null, new MRevivePanel.ReviveArgs(_blockMgr.ReviveState, delegate
			{
				ReviveGame(transform);
			}));
		}
		else
		{
			Deal2OverGame();
		}
	}

	public virtual void ReviveGame(Transform transform)
	{
		bool isEnd = false;
		// The returned flag only drives logging. isEnd decides whether the game finishes or
		// continues with a new ball line and a progress save.
		if (_blockMgr.Deal2ReviveGame(transform, out isEnd))
		{
			Debug.Log("游戏复活调用成功！");
		}
		if (isEnd)
		{
			Deal2FinishedGame();
		}
		else
		{
			_ballMgr.prepareNextLine();
			_blockMgr.Deal2SaveGameProcess();
		}
		_isFailing = false;
	}

	/// <summary>
	/// The over and finished paths both clear all messages with clearPrefs true and then run the
	/// data backup check; only this path passes showEffect true.
	/// </summary>
	public virtual void Deal2OverGame()
	{
		_blockMgr.Deal2FailedGame();
		Deal2ClearAllMsg(true, true);
		CheckAndBackupData();
	}

	public virtual void Deal2FinishedGame()
	{
		_blockMgr.Deal2FinishedGame();
		Deal2ClearAllMsg(true);
		CheckAndBackupData();
	}

	protected virtual void Deal2ClearAllMsg(bool clearPrefs = true, bool showEffect = false)
	{
		if (_blockMgr != null)
		{
			_blockMgr.Deal2ClearAllMsg(clearPrefs, showEffect);
		}
		if (_ballMgr != null)
		{
			_ballMgr.Deal2ClearAllMsg();
		}
	}

	public void Deal2RecycleAllBalls()
	{
		_ballMgr.RecycleAllBall();
	}

	public void CloseGameAndToHomePanel(bool AutoClose = true)
	{
		// Passes clearPrefs false, unlike the over and finished paths. The block manager is
		// destroyed but the field is kept until the next CreateBlockMgr replaces it.
		Deal2ClearAllMsg(false);
		if (AutoClose)
		{
			V.UIModule().ClosePanel<MGamePanel>(false, delegate
			{
				V.UIModule().OpenPanel<MHomePanel>(true);
			});
		}
		if (_blockMgr != null && !_blockMgr.isDestroyed)
		{
			_blockMgr.DoDestroy();
		}
	}

	public void Deal2UpdateGameUIInfo()
	{
		if (_ballMgr != null)
		{
			_ballMgr.Deal2UpdateGameUIInfo();
		}
		if (_blockMgr != null)
		{
			_blockMgr.Deal2UpdateGameUIInfo();
		}
	}

	public void Back2LastStep()
	{
		int originBallCount = 0;
		float bottomLineY = 0f;
		int addBallCount = 0;
		if (_blockMgr != null && _ballMgr != null)
		{
			// The block manager supplies the saved ball count, the extra ball count and the bottom
			// line. The ball manager restores from the count and the line, then the extras are
			// added for one turn.
			_blockMgr.Deal2BackLastStep(out originBallCount, out addBallCount, out bottomLineY);
			_ballMgr.Deal2BackLastStep(originBallCount, bottomLineY);
			_ballMgr.AddTempBalls(addBallCount, 1);
		}
		else
		{
			Debug.Log("出现异常");
		}
		Deal2UpdateGameUIInfo();
	}

	public void UpdateUIMessage()
	{
		if (_ballMgr != null)
		{
			_ballMgr.UpdateUIMessage();
		}
		if (_blockMgr != null)
		{
			_blockMgr.UpdateUIMessage();
		}
	}

	public bool Deal2AddTempBalls(int count, int turns)
	{
		// Progress is saved only when the ball manager accepts the temporary balls.
		if (_ballMgr != null && _ballMgr.AddTempBalls(count, turns))
		{
			_blockMgr.Deal2SaveGameProcess();
			return true;
		}
		return false;
	}

	public void Deal2Back2LastStep()
	{
		Back2LastStep();
	}

	public void Deal2HitAllBlock(float percent)
	{
		// Registering the effect with AddEffect lets GameScene update it and drop it once it is
		// destroyed.
		VEffect vEffect = new VEffect(10005);
		vEffect.transform.position = Vector3.zero;
		AddEffect(vEffect);
		_blockMgr.HitAllBlocks(percent);
		// A cleared board ends the game through the block manager directly, and any other outcome
		// saves progress; Deal2CrashLowestRowBlock follows the same pattern.
		if (_blockMgr.Deal2JudgeGameFinished())
		{
			Deal2ClearAllMsg();
			_blockMgr.Deal2FinishedGame();
		}
		else
		{
			_blockMgr.Deal2SaveGameProcess();
		}
	}

	public void Deal2CancelDownAction(int count)
	{
		_blockMgr.CancelDownAction(count);
		V.UIModule().GetPanel<MGamePanel>().ShowTimePropTips();
	}

	public void Deal2CrashLowestRowBlock(int count)
	{
		_blockMgr.CrashLowestRowBlock(count);
		if (_blockMgr.Deal2JudgeGameFinished())
		{
			Deal2ClearAllMsg();
			_blockMgr.Deal2FinishedGame();
		}
		else
		{
			_blockMgr.Deal2SaveGameProcess();
		}
	}

	public bool Deal2ChangeBlocksToBoomBlock()
	{
		return _blockMgr.ChangeBlocksToBoomBlock();
	}

	public void OnUseProp(int key)
	{
		// Subscribers are dropped each time CreateBlockMgr runs, so listeners must subscribe after
		// StartGame or RestoreGame.
		if (this.onUseProp != null)
		{
			this.onUseProp(key);
		}
	}
}
