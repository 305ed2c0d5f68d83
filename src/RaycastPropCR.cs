/*
 * A prop that reacts to any contact not on the edge layer. It marks itself touched, replays its
 * animation child, asks the manager to hit both its column and its row with 1, plays its hit sound
 * and starts a size pulse. An edge contact destroys it immediately.
 */
using UnityEngine;
using Dalmevia;

public class RaycastPropCR : BaseProp
{
    private Animator _animator;

    public RaycastPropCR(int row, int column, BaseBlockMgr baseBlockMgr, GamingScene scene) : base(10016, row, column, (int)EntityType.RaycastPropCR, baseBlockMgr, scene)
    {
    }

    protected override void InitGameObject()
    {
        base.InitGameObject();

        if (asyncGameObject != null)
        {
            // Finds the first child with that name anywhere below the root, inactive ones
            // included, and hides it until the first hit.
            Transform[] childTrans = asyncGameObject.transform.GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < childTrans.Length; i++)
            {
                if (childTrans[i].gameObject.name == "shexian")
                {
                    _animator = childTrans[i].GetComponent<Animator>();
                    if(_animator != null)
                    {
                        _animator.gameObject.SetActive(false);
                    }
                    break;
                }
            }
        }
    }

    protected override void OnTriggerEnter2D(Collider2D obj)
    {
        base.OnTriggerEnter2D(obj);

        if (obj.gameObject.layer != (int)VLayer.Edge)
        {
            _isTouch = true;
            if (_animator != null)
            {
                if (!_animator.gameObject.activeSelf)
                {
                    _animator.gameObject.SetActive(true);
                }
                _animator.Play("shexian", 0, 0f);
            }
            _blockMgr.HitBlocksByColumn(this.column, 1);
            _blockMgr.HitBlocksByRow(row, 1);
            V.AudioModule().Play(_rowData.hitaudio);

            // An already running pulse is left alone rather than restarted.
            if (_scaleCount < 0)
            {
                _scaleCount = 3;
            }
        }
        else
        {
            DoDestroy();
        }
    }

    public override void DoDestroy()
    {
        if (_animator != null)
        {
            _animator.gameObject.SetActive(false);
        }
        base.DoDestroy();
    }

    public override void UpdateRowState()
    {
        // The life drops before the base check, so removal comes on the row update that brings it
        // to 0. After a touch, removal waits for the next row update, so the prop can fire again
        // in the same round.
        _propExist--;
        base.UpdateRowState();
    }
}
