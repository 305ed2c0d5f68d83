/*
 * Holds the six prop-button keys that MPropBtnComp switches on, and maps each key to its icon
 * sprite in the game atlas.
 */
using Dalmevia;
using UnityEngine;

public class MPropBtnUtil
{
    /// <summary>
    /// Keys run consecutively from 10001; the index each MPropBtnComp handler passes to OnUseProp
    /// equals key minus 10001.
    /// </summary>
    public const int KEYOnChangeBlocks = 10001; // KEYOnChangeBlocks
    public const int KEYOnCrashLowest = 10002; // KEYOnCrashLowest
    public const int KEYOnCancelDown = 10003; // KEYOnCancelDown
    public const int KEYOnClickHitBlocks = 10004; // KEYOnClickHitBlocks
    public const int KEYOnClickAddTempBalls = 10005; // KEYOnClickAddTempBalls
    public const int KEYOnClickBackStep = 10006; // KEYOnClickBackStep

    //道具按钮图标
    public Sprite GetSpriteBySheetKey(int key)
    {
        // Stays null when the atlas pool is unavailable or the key is none of the six constants.
        Sprite result = null;
        VAtlasPool pool = V.Pool<VAtlasPool>();
        if (pool != null)
        {
            switch (key)
            {
                case KEYOnChangeBlocks: // KEYOnChangeBlocks
                    // Icon suffixes do not follow key order: 10001 uses icon_prop_7, while 10005
                    // uses icon_prop_1.
                    result = pool.GetSprite(EAtlasType.Game_Atlas.ToString(), "icon_prop_7");
                    break;
                case KEYOnCrashLowest: // KEYOnCrashLowest
                    result = pool.GetSprite(EAtlasType.Game_Atlas.ToString(), "icon_prop_4");
                    break;
                case KEYOnCancelDown: // KEYOnCancelDown
                    result = pool.GetSprite(EAtlasType.Game_Atlas.ToString(), "icon_prop_3");
                    break;
                case KEYOnClickHitBlocks: // KEYOnClickHitBlocks
                    result = pool.GetSprite(EAtlasType.Game_Atlas.ToString(), "icon_prop_2");
                    break;
                case KEYOnClickAddTempBalls: // KEYOnClickAddTempBalls
                    result = pool.GetSprite(EAtlasType.Game_Atlas.ToString(), "icon_prop_1");
                    break;
                case KEYOnClickBackStep: // KEYOnClickBackStep
                    result = pool.GetSprite(EAtlasType.Game_Atlas.ToString(), "icon_prop_6");
                    break;
                default:
                    break;
            }
        }
        return result;
    }

}
