/*
 * Lays out one page of seven stage entries in a vertical column and refreshes them from an
 * MStagePageMessage. The constructor sizes the page, builds one item per slot, then computes a
 * shared cell height and stacks the cells. RefleshCompMessage swaps in another page's data and key
 * and moves the panel's coming-soon marker into the first empty slot.
 */
using Dalmevia;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ISliderScrollComp use to use in Operation ISliderScrollComp just like a Switch-Game.
/// </summary>
public class MStagePageComp : VUIComponent, ISliderScrollComp<MStagePageMessage>
{
    // --- Fields ---
    MStagePageMessage _pMSG;
    private int _key; 
    int _sizeY;
    const int _childrenCount = 7;

    // --- Components ---
    List<MStagePageItemComp> _itemComp = new List<MStagePageItemComp>();

    // --- Params ---
    RectOffset _padding = new RectOffset(0, 0, 10, 25);
    int _spacing = 20;

    // --- Funcs ---
    /// <summary>
    /// CreatComponent using the message 
    /// </summary>
    /// <param name="message"></param>
    /// <param name="parentRect"></param>
    /// <param name="gb"></param>
    public MStagePageComp(int key, MStagePageMessage message, RectTransform parentRect,GameObject gb) : base(gb)
    {
        //Create slef
        recttransform.sizeDelta = parentRect.sizeDelta - new Vector2(0,280);

        //create child comp;
        _key = key;
        // The page was sized to the parent minus 280 in height, and the cell height below is
        // derived from that size.
        _pMSG = message;
        // SplitDatas must hold at least seven entries; a null slot still gets an item, which then
        // hides itself.
        for (int i = 0; i < _childrenCount; i++)
        {
            if (_pMSG.SplitDatas[i] != null)
            {
                _itemComp.Add(new MStagePageItemComp(_key, _pMSG.SplitDatas[i], recttransform));
            }
            else
            {
                _itemComp.Add(new MStagePageItemComp(_key, null, recttransform));
            }   
        }

        //Cal children size and Position
        _sizeY = CalChildrenSizeDatleY();
        CalChildrenPosition(_sizeY);
    }

    public void RefleshMessageSelf()
    {
        int comingSoonIndex = -1;
        for (int i = 0; i < _pMSG.SplitDatas.Length; i++)
        {
            if (_pMSG.SplitDatas[i] == null && comingSoonIndex < 0)
            {
                comingSoonIndex = i;
            }
            _itemComp[i].RefleshCompMessage(_key,_pMSG.SplitDatas[i]);
        }

        // Only an empty slot after the first position moves the marker, so a fully empty page or a
        // full page leaves it where it was.
        if (comingSoonIndex > 0)
        {
            // This uses the same formula as CalChildrenPosition, so the marker lands at that
            // slot's centre; sizeY / 2 is integer division, so 121 gives 60.
            float curBegin = -_padding.top - _sizeY / 2;
            V.UIModule().GetPanel<MStagePanel>().SetComingSoonPosition(recttransform, new Vector2(0,  curBegin - (_spacing + _sizeY) * comingSoonIndex));
        }
    }

    public void RefleshCompMessage(int key, MStagePageMessage message)
    {
        _key = key;
        _pMSG = message;
        RefleshMessageSelf();
    }

    public void DoRecycleItems()
    {
        for (int i = 0; i < _pMSG.SplitDatas.Length; i++)
        {
            _itemComp[i].DoRecycleItems();
        }
    }

    int CalChildrenSizeDatleY()
    {
        // Seven cells share the height left after 10 top, 25 bottom and six 20-unit gaps: a
        // 1000-high page gives (1000 - 155) / 7 = 120.7, floored to 120.
        float cellSizeY = (recttransform.sizeDelta.y - (_padding.top + _padding.bottom + 6 * _spacing)) / 7f;
        int intCellSizeY = Mathf.FloorToInt(cellSizeY);

        for (int i = 0; i < 7; i++)
        {
            _itemComp[i].recttransform.sizeDelta = new Vector2(0,intCellSizeY);
        }
        
        return intCellSizeY;
    }

    void CalChildrenPosition(int sizeY)
    {
        // With 120-high cells, the first centre sits at -70 and each next one is 140 lower, down
        // to -910 for the seventh.
        float curBegin = - _padding.top - sizeY / 2;
        float offsetY = _spacing + sizeY;

        for (int i = 0; i < _childrenCount; i++)
        {
            _itemComp[i].recttransform.anchoredPosition = new Vector2(0, curBegin - offsetY * i);
        }
    }
}
