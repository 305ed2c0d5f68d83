using UnityEngine;

/// <summary>
/// Run after each game. A readable save file is backed up. Codes in the 20s tell the player to
/// restart: 20 the file could not be read (the backup is restored), 21 the file is gone for a
/// player whose preferences hold progress (the backup is restored).
/// </summary>
public class MES3GaimgCheckStrategy : IMES3DataCheck
{
    public MES3GaimgCheckStrategy(ICoreDataAccess coreData) : base(coreData) { }

    public override int CheckAndBackupES3Data() {

        int result = 0;

        if (System.IO.File.Exists(new ES3Settings().FullPath)) {
            try {
                ES3.KeyExists(_coreData.GetES3CoinString());
                ES3.CreateBackup();
            }
            catch(System.Exception e) {
                result = 20;
                Debug.LogError("DataError: " + e.Message);
                ES3.RestoreBackup(new ES3Settings());
            }
        }
        else if (PlayerPrefs.HasKey(_coreData.GetPFCoinString()) || PlayerPrefs.HasKey(_coreData.GetPFUnlockStageCountString())) {
            result = 21;
            Debug.LogError("游戏中存档丢失");
            ES3.RestoreBackup(new ES3Settings());
        }

        return result;
    }
}
