/*
 * Maps numeric codes from stage data to concrete block manager, block and prop instances. Blocks
 * and props have separate code sets. An unknown block code logs a warning and yields null, an
 * unknown prop code yields null silently, and an unsupported manager type throws.
 */
using System;
using UnityEngine;

public class BounceFactory
{
    /// <summary>
    /// Only the stage type is supported; any other type throws NullReferenceException.
    /// </summary>
    public static BaseBlockMgr TryCreateBlockMgrByType(BlockMgrType type, Transform parent, GamingScene scene, int key, BlockMgrEventProxy eventProxy)
    {
        BaseBlockMgr tempObj = null;
        switch (type)
        {
            case BlockMgrType.stageBlockMgr:
                tempObj = new BaseStageBlockMgr(parent, scene, key, eventProxy);
                break;
            default:
                throw new NullReferenceException();
        }
        return tempObj;
    }

    /// <summary>
    /// Codes 1 to 10 select a block class, with row, column, manager and scene passed through
    /// unchanged.
    /// </summary>
    public static BaseBlock CreateBaseBlockByType(int type, int number, int row, int column, BaseBlockMgr blockMgr, GamingScene scene)
    {
        BaseBlock entityObj = null;
        switch (type)
        {
            case 1:
                entityObj = new SquareBlock(number, row, column, blockMgr, scene);
                break;
            // Code 2 builds a square with its number doubled, so number 5 gives a block of 10.
            case 2:
                entityObj = new SquareBlock(number * 2, row, column, blockMgr, scene);
                break;
            case 3:
                entityObj = new TriangleBL(number, row, column, blockMgr, scene);
                break;
            case 4:
                entityObj = new TriangleBR(number, row, column, blockMgr, scene);
                break;
            // Code 6 builds TriangleTL and code 5 builds TriangleTR.
            case 6:
                entityObj = new TriangleTL(number, row, column, blockMgr, scene);
                break;
            case 5:
                entityObj = new TriangleTR(number, row, column, blockMgr, scene);
                break;
            case 7:
                entityObj = new ColumnBoomBlock(number, row, column, blockMgr, scene);
                break;
            case 10:
                entityObj = new RowBoomBlock(number, row, column, blockMgr, scene);
                break;
            case 8:
                entityObj = new DoubleBoomBlock(number, row, column, blockMgr, scene);
                break;
            case 9:
                entityObj = new RoundBoomBlock(number, row, column, blockMgr, scene);
                break;
            default:
                Debug.LogWarning("type = " + type + "不存在！");
                break;
        }
        return entityObj;
    }

    /// <summary>
    /// Prop codes 18, 19, 20, 21 and 24 are recognized; props take no number.
    /// </summary>
    public static BaseProp CreateBasePropByType(int type, int row, int column, BaseBlockMgr blockMgr, GamingScene scene)
    {
        BaseProp prop = null;
        switch (type)
        {
            case 21:
                prop = new AddBallProp(row, column, blockMgr, scene);
                break;
            case 24:
                prop = new ScatterProp(row, column, blockMgr, scene);
                break;
            case 18:
                prop = new RaycastPropR(row, column, blockMgr, scene);
                break;
            case 19:
                prop = new RaycastPropC(row, column, blockMgr, scene);
                break;
            case 20:
                prop = new RaycastPropCR(row, column, blockMgr, scene);
                break;
        }
        return prop;
    }
}
