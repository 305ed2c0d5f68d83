/// <summary>
/// A check of the Easy Save file against the PlayerPrefs copies of the core data; it returns 0
/// when nothing is wrong, otherwise an error code for MDataErrorPanel.
/// </summary>
public abstract class IMES3DataCheck
{
    protected ICoreDataAccess _coreData;

    public IMES3DataCheck(ICoreDataAccess coreData)
    {
        _coreData = coreData;
    }

    public abstract int CheckAndBackupES3Data();
}
