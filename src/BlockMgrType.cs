/// <summary>
/// Two-member enumeration: stageBlockMgr is 0 and classicBlockMgr is 1.
/// </summary>
public enum BlockMgrType
{
    stageBlockMgr,
    classicBlockMgr,
}
