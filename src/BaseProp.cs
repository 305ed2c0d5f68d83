/*
 * Common base for grid props. It loads the prefab named by a block sheet row and routes trigger
 * contacts from the prefab's collider to the overridable OnTriggerEnter2D. It runs a short size
 * pulse on the sprite and destroys the prop on a row update once its life has run out or it was
 * touched. Subclasses decide what a contact does, set _isTouch, and start the pulse by setting
 * _scaleCount.
 */
using UnityEngine;
using Dalmevia;

public abstract class BaseProp : BounceEntity
{
    protected BlockRowData _rowData;
    protected Collider2D _collider2D;
    protected VTrigger2DDivertor _trigger2DDivertor;
    protected int _entityType;
    protected BaseBlockMgr _blockMgr;
    
    /// <summary>
    /// Remaining row updates. Subclasses that decrement it in UpdateRowState have the prop removed
    /// once it reaches 0.
    /// </summary>
    protected int _propExist;

    protected bool _isTouch;

    private Vector2 _normalSize = Vector2.zero;
    /// <summary>
    /// Pulse frame counter. -1 means idle, and a positive value counts the frames left with the
    /// sprite drawn enlarged.
    /// </summary>
    protected int _scaleCount = -1;

    public BaseProp( int key, int row, int column, int entityType, BaseBlockMgr blockMgr, GamingScene scene) : base(row, column, scene)
    {
        _entityType = entityType;
        _blockMgr = blockMgr;

        _rowData = V.SheetData<BlockSheetData>().GetRowData(key);

        if (_rowData != null)
        {
            LoadGameObject(_rowData.resPath, false);

            // A deadLine that is not positive falls back to 99.
            _propExist = _rowData.deadLine > 0 ? _rowData.deadLine : 99;
        }
    }

    public BlockRowData rowData
    {
        get
        {
            return this._rowData;
        }
    }

    public int entityType
    {
        get
        {
            return this._entityType;
        }
    }

    protected override void InitGameObject()
    {
        base.InitGameObject();
        if (asyncGameObject != null)
        {
            asyncGameObject.layer = (int)VLayer.Prop;

            if(spriteRenderer != null)
            {
                // Recorded so that the pulse and DoDestroy can restore the sprite's size.
                _normalSize = spriteRenderer.size;
            }
            
            _collider2D = asyncGameObject.GetComponent<Collider2D>();
            if (_collider2D != null)
            {
                // The added divertor forwards the collider's trigger events to this object.
                _trigger2DDivertor = _collider2D.gameObject.AddComponent<VTrigger2DDivertor>();
                _trigger2DDivertor.onTriggerEnter2D += OnTriggerEnter2D;
            }
        }
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        // Starting from 3, the sprite shows at 1.1x on frames one and two. On frame three the
        // counter reaches 0, the normal size is restored and the pulse goes idle. Without a
        // renderer the count holds.
        if (_scaleCount > 0)
        {
            if(spriteRenderer != null)
            {
                _scaleCount--;
                if(_normalSize != Vector2.zero)
                {
                    spriteRenderer.size = _normalSize * 1.1f;
                }

                if (_scaleCount == 0)
                {
                    spriteRenderer.size = _normalSize;
                    _scaleCount = -1;
                }
            }
        }
    }

    protected virtual void OnTriggerEnter2D(Collider2D obj)
    {
        
    }

    public virtual void ShowNormalDeadEffect()
    {
        // elective override...
        return;
    }

    public override void DoDestroy()
    {
        if(spriteRenderer != null)
        {
            spriteRenderer.size = _normalSize;
        }
        
        if (_trigger2DDivertor != null)
        {
            // The handler is detached and the added divertor removed before base cleanup runs.
            _trigger2DDivertor.onTriggerEnter2D -= OnTriggerEnter2D;
            GameObject.Destroy(_trigger2DDivertor);
            _trigger2DDivertor = null;
        }
        base.DoDestroy();
    }

    public override void SaveData(int key, int currentScore)
    {
        return;
    }

    public override void UpdateRowState()
    {
        base.UpdateRowState();
        if (_propExist <= 0 || _isTouch)
        {
            DoDestroy();
        }
    }
}
