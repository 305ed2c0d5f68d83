/*
 * Treats the ES3 save file as the source of truth on restart. If it exists and reads, its coin and
 * stage values overwrite PlayerPrefs, a backup is taken, and 0 is returned. If it is missing or
 * unreadable, the backup is restored and 12 is returned.
 */
using UnityEngine;

public class MES3RestartCheckStrategy : IMES3DataCheck
{
    public MES3RestartCheckStrategy(ICoreDataAccess coreData) : base(coreData) { }
    
    public override int CheckAndBackupES3Data() {

        int result = 0;

        // 检查存档文件是否存在
        if (System.IO.File.Exists(new ES3Settings().FullPath)) {
            bool isOk = true;

            try {
                // An exception here marks the file as unreadable; the returned value is not used.
                ES3.KeyExists(_coreData.GetES3CoinString());
            }
            catch(System.Exception e) {
                isOk = false;
                Debug.LogError("DataError: " + e.Message);
            }

            if(isOk) {
                int es3_starCount = ES3.Load<int>(_coreData.GetES3CoinString(), 0);
                int es3_unlockStage = ES3.Load<int>(_coreData.GetES3UnlockStageCountString(), 1);

                // Values are copied one way, with no Max against PlayerPrefs, so a lower file
                // value lowers PlayerPrefs too.
                PlayerPrefs.SetInt(_coreData.GetPFUnlockStageCountString(), es3_unlockStage);
                PlayerPrefs.SetInt(_coreData.GetPFCoinString(), es3_starCount);

                ES3.CreateBackup();

                Debug.LogWarning("正常存档");
            }
            else {
                Debug.LogError("从网络上下载存档出错");
                result = 12;

                // The restore's success is not checked, and PlayerPrefs is left unchanged on this
                // path.
                ES3.RestoreBackup(new ES3Settings());
            }
        }
        else {
            Debug.LogError("从网络上下载存档不存在");
            result = 12;

            ES3.RestoreBackup(new ES3Settings());
        }
        
        return result;
    }
}
