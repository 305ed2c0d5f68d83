/*
 * Models a numbered brick. Each collision plays its hit sound, lowers the number and starts a
 * short size pulse. The number setter refreshes the label and colour, and once the number reaches
 * 0 or below it runs the death path: effect, score, task progress and DoDestroy. Colour comes from
 * MDataAssetModule, scaled against the manager's current highest number.
 */
using UnityEngine;
using Dalmevia;

public class BaseBlock : BounceEntity
{
    private int _number;
    private BlockRowData _rowData;
    private BlockUIComponent _uiInfo;
    private Vector2 _normalSize = Vector2.zero;
    protected Collider2D _collider2D;
    private VCollision2DDivertor _collision2DDivertor;
    protected int _entityType;
    protected BaseBlockMgr _blockMgr;
    MDataAssetModule mDataAssetModule;

    public BaseBlock(int number, int row, int column, int entityType, BaseBlockMgr blockMgr, GameScene scene, int key) : base(row, column, scene)
    {
        _number = number;
        _entityType = entityType;
        _blockMgr = blockMgr;
        _rowData = V.SheetData<BlockSheetData>().GetRowData(key);

        if (_rowData != null)
        {
            LoadGameObject(_rowData.resPath);
        }
        mDataAssetModule = MM.MDataAssetModule();
        _uiInfo = new BlockUIComponent(this);
    }

    public int number
    {
        get
        {
            return _number;
        }
        set
        {
            _number = value;
            _uiInfo.num_text.text = value.ToString();
            UpdateBlockColor();

            // The isDestroyed check keeps the death path from running twice when number is set
            // again after death.
            if (_number <= 0 && !isDestroyed)
            {
                Deal2DeadAndCalScore();
            }
        }
    }

    public BlockRowData rowData
    {
        get
        {
            return _rowData;
        }
    }

    public BlockUIComponent uiInfo
    {
        get
        {
            return _uiInfo;
        }
    }

    public int entityType
    {
        get
        {
            return _entityType;
        }
    }

    protected override void InitGameObject()
    {
        base.InitGameObject();
        if (spriteRenderer != null)
        {
            if(mDataAssetModule != null)
                spriteRenderer.color = mDataAssetModule.GetColor(_number,_blockMgr.presentHighestNum);
            _normalSize = spriteRenderer.size;
        }

        _collider2D = asyncGameObject.GetComponent<Collider2D>();
        if (_collider2D != null)
        {
            _collider2D.gameObject.layer = (int)GameLayer.block;
            _collision2DDivertor = _collider2D.gameObject.AddComponent<VCollision2DDivertor>();
            _collision2DDivertor.onCollisionEnter2D += OnCollisionEnter2D;
        }
    }

    /// <summary>
    /// Pulse counter: a hit sets it to maxNum 3, and each DoUpdate lowers it, idling at minNum -3.
    /// The sprite is 1.05 times normal size while the counter is 0 or more and normal below 0.
    /// Trace: from 3, frames at 2, 1 and 0 are enlarged, then -1, -2 and -3 are normal.
    /// </summary>
    int _scaleCount = -1;
    int minNum = -3;
    int maxNum = 3;
    public override void DoUpdate()
    {
        base.DoUpdate();
        if (_scaleCount > minNum && spriteRenderer != null)
        {
            _scaleCount--;
            if (_normalSize != Vector2.zero)
                spriteRenderer.size = _normalSize * 1.05f;

            if(_scaleCount<0)
            {
                spriteRenderer.size = _normalSize;
                if(_scaleCount<=minNum)
                {
                    _scaleCount = minNum;
                }
            }
        }
    }

    protected virtual void OnCollisionEnter2D(Collision2D obj)
    {
        //播放砖块命中的音效
        V.AudioModule().Play(_rowData.hitaudio);
        number--;
        // A new pulse starts only from idle, so hits during a pulse do not extend it.
        if (_scaleCount <= minNum)
        {
            _scaleCount = maxNum;
        }
    }

    public override void DoDestroy()
    {
        // Set on the field rather than through number, so destroying does not rerun the death
        // path.
        _number = 0;
        _scaleCount = maxNum;
        if (_uiInfo != null)
        {
            _uiInfo.DoDestroy();
            _uiInfo = null;
        }
        if (spriteRenderer != null)
        {
            spriteRenderer.size = _normalSize;
        }
        if (_collision2DDivertor != null)
        {
            _collision2DDivertor.onCollisionEnter2D -= OnCollisionEnter2D;
            GameObject.Destroy(_collision2DDivertor);
            _collision2DDivertor = null;
        }
        base.DoDestroy();
    }

    /// <summary>
    /// Shows the effect while the block still counts as alive, awards 10 points at its position,
    /// adds one to the break-block task if present, and destroys last.
    /// </summary>
    protected virtual void Deal2DeadAndCalScore()
    {
        
        ShowNormalDeadEffect();
        _blockMgr.CalculateCrashedScore(10, transform.position,false);
        //发布一个消除砖块的任务进度
        MTask mTask = MM.MTaskModule().GetTask<MBreakBlockTask>();
        if(mTask != null)
        {
            mTask.AddTaskProcess(1);
        }
        DoDestroy();
    }

    public void ShowNormalDeadEffect()
    {
        // Spawns the row's hit effect at the block and plays sound 10015; skipped once destroyed.
        if (!isDestroyed)
        {
            VEffect effect = new VEffect(rowData.hiteffect, true);
            effect.transform.position = this.transform.position;
            ((GamingScene)ownerScene).AddEffect(effect);

            V.AudioModule().Play(10015);
        }
    }

    public override void SaveData(int key,int currentScore)
    {
        //do nothing
    }

    public override void UpdateRowState()
    {
        base.UpdateRowState();
    }

    public void UpdateBlockColor()
    {
        if (spriteRenderer != null && mDataAssetModule != null)
        {
            spriteRenderer.color = mDataAssetModule.GetColor(_number, _blockMgr.presentHighestNum);
        }
    }
}
