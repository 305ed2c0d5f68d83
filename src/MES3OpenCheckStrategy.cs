/*
 * Reconciles the ES3 save file with the coin and unlocked-stage copies kept in PlayerPrefs when
 * the game opens, and returns a status code. It first checks that the file exists and can be read,
 * then compares stage counts between the two stores. Where ES3 is behind, it may restore the ES3
 * backup and writes back the larger of each value. After a check finishes without an exception, it
 * refreshes the backup. Code 0 means there was nothing to fix or the player is new; codes 1 to 6
 * name the repair path that ran.
 */
using UnityEngine;

public class MES3OpenCheckStrategy : IMES3DataCheck
{
    public MES3OpenCheckStrategy(ICoreDataAccess coreData) : base(coreData) { }
    
    /// <summary>
    /// Every branch sets at most one nonzero code and falls through to the single return, so
    /// callers can tell which repair path ran from the value alone.
    /// </summary>
    public override int CheckAndBackupES3Data() {
        
        int result = 0;

        // 检查存档文件是否存在
        if (System.IO.File.Exists(new ES3Settings().FullPath)) {
            // isOk decides between the compare-and-repair path and the unreadable-file path below.
            bool isOk = true;

            try {
                // The return value is ignored; the call only probes whether the file can be read,
                // and any exception it throws sends control to the unreadable-file branch.
                ES3.KeyExists(_coreData.GetES3CoinString());
            }
            catch(System.Exception e) {
                isOk = false;
                Debug.LogError("DataError: " + e.Message);
            }

            if(isOk) {
                // Both stores default to coin 0 and stage 1, so a missing key reads as a fresh
                // player's value.
                int pf_starCount = PlayerPrefs.GetInt(_coreData.GetPFCoinString(), 0);
                int es3_starCount = ES3.Load<int>(_coreData.GetES3CoinString(), 0);
                    
                int pf_unlockStage = PlayerPrefs.GetInt(_coreData.GetPFUnlockStageCountString(), 1);
                int es3_unlockStage = ES3.Load<int>(_coreData.GetES3UnlockStageCountString(), 1);

                bool isPass = true;

                try {
                    // Only the stage count decides whether repair runs; coins are never compared
                    // on their own and are just carried along through Max. Example: PlayerPrefs
                    // stage 5 and ES3 stage 3 take the repair branch, while PlayerPrefs 3 and ES3
                    // 5 only log and change nothing.
                    if(pf_unlockStage == es3_unlockStage) {
                        // 备份没有问题 啥也不做
                        Debug.Log("存档没问题的");
                    }
                    else if(pf_unlockStage > es3_unlockStage) {
                        // ES3存档的解锁进度出现被减少的情况
                        // 数据可能异常 检测ES3的备份 选择性的修复
                        
                        if(es3_unlockStage == 1) {
                            // 说明ES3是被清理过的 读本地备份 没有就这样了。

                            if(ES3.RestoreBackup(new ES3Settings())) {
                                // An ES3 stage of 1 below a higher PlayerPrefs stage counts as a
                                // wiped file. After a restore, each value takes the larger of
                                // PlayerPrefs and the restored file, so progress is never lowered;
                                // for example, PlayerPrefs 5 and restored 4 save 5.
                                result = 1;
                                Debug.LogWarning("存档恢复成功，提示玩家部分存档丢失了。");

                                int restore_unlock = ES3.Load<int>(_coreData.GetES3UnlockStageCountString(), 1);
                                int restore_coin = ES3.Load<int>(_coreData.GetES3CoinString(), 0);

                                ES3.Save<int>(_coreData.GetES3UnlockStageCountString(), Mathf.Max(pf_unlockStage, restore_unlock));
                                ES3.Save<int>(_coreData.GetES3CoinString(), Mathf.Max(pf_starCount, restore_coin));
                                
                            }
                            else {
                                // With no restorable backup, Max still lifts the file to the
                                // PlayerPrefs values; for example, stage max(5, 1) = 5.
                                result = 2;
                                Debug.LogError("存档恢复失败，提示玩家,并恢复关键数据");
                                
                                ES3.Save<int>(_coreData.GetES3UnlockStageCountString(), Mathf.Max(pf_unlockStage, es3_unlockStage));
                                ES3.Save<int>(_coreData.GetES3CoinString(), Mathf.Max(pf_starCount, es3_starCount));

                            }
                        }
                        else {
                            if(System.IO.File.Exists(new ES3Settings().FullPath + ES3.backupFileSuffix)) {
                                // The stage count is read from the path with the backup suffix, so
                                // it can be compared with the current file before anything is
                                // overwritten.
                                int old_unlock = ES3.Load<int>(_coreData.GetES3UnlockStageCountString(), new ES3Settings().path + ES3.backupFileSuffix, 1);
                                int old_coin = ES3.Load<int>(_coreData.GetES3CoinString(), 0);

                                // The backup is restored only when its stage count is higher than
                                // the current file's. Otherwise the current values are patched
                                // directly, just as when there is no backup.
                                if(old_unlock > es3_unlockStage) {

                                    if(ES3.RestoreBackup(new ES3Settings())) {
                                        Debug.LogWarning("备份存档恢复成功");

                                        int restore_unlock = ES3.Load<int>(_coreData.GetES3UnlockStageCountString(), 1);
                                        int restore_coin = ES3.Load<int>(_coreData.GetES3CoinString(), 0);

                                        ES3.Save<int>(_coreData.GetES3UnlockStageCountString(), Mathf.Max(pf_unlockStage, restore_unlock));
                                        ES3.Save<int>(_coreData.GetES3CoinString(), Mathf.Max(pf_starCount, restore_coin));
                                    }
                                    else {
                                        Debug.LogError("备份存档恢复失败");
                                        ES3.Save<int>(_coreData.GetES3UnlockStageCountString(), Mathf.Max(pf_unlockStage, es3_unlockStage));
                                        ES3.Save<int>(_coreData.GetES3CoinString(), Mathf.Max(pf_starCount, es3_starCount));
                                    }
                                }
                                else {
                                    Debug.LogWarning("备份存档没啥用，就直接修正数据");

                                    ES3.Save<int>(_coreData.GetES3UnlockStageCountString(), Mathf.Max(pf_unlockStage, es3_unlockStage));
                                    ES3.Save<int>(_coreData.GetES3CoinString(), Mathf.Max(pf_starCount, es3_starCount));
                                }
                            }
                            else {
                                Debug.LogWarning("如果没有备份，就直接修复修正数据");

                                ES3.Save<int>(_coreData.GetES3UnlockStageCountString(), Mathf.Max(pf_unlockStage, es3_unlockStage));
                                ES3.Save<int>(_coreData.GetES3CoinString(), Mathf.Max(pf_starCount, es3_starCount));
                            }
                            // Code 3 covers every outcome of this branch: backup restored, restore
                            // failed, backup not useful, or no backup.
                            result = 3;
                        }
                    }   
                    else {
                        Debug.Log("不需要修正数据");
                    }
                }
                catch(System.Exception e) {
                    Debug.LogError(e.Message);
                    // A failed comparison or repair leaves isPass false, so the existing backup is
                    // not replaced with data from this run.
                    isPass = false;
                }
                
                if(isPass) {
                    Debug.Log("没有异常，创建新的备份");
                    // This also runs when nothing needed fixing, so the backup tracks the last
                    // file that passed the check.
                    ES3.CreateBackup();
                }
            }
            else {
                // The file exists but cannot be read. A player missing either PlayerPrefs key
                // counts as new: a successful restore returns 4, and otherwise the file is deleted
                // and 5 is returned without a new backup.
                if(!PlayerPrefs.HasKey(_coreData.GetPFCoinString()) || !PlayerPrefs.HasKey(_coreData.GetPFUnlockStageCountString())) {
                    // 新用户
                    if(ES3.RestoreBackup(new ES3Settings())) {
                        result = 4;
                        Debug.LogWarning("运气不错啊，可以恢复存档。");
                    }
                    else {
                        result = 5;
                        Debug.LogError("文档读取不了,估计没法修复,删了好过。");
                        ES3.DeleteFile();
                    }
                }
                else {
                    // Both PlayerPrefs keys exist, so code 4 is set whether or not the restore
                    // works. On success the values take the larger of both stores. On failure the
                    // file is deleted and rebuilt from the PlayerPrefs values alone.
                    result = 4;
                    // 老用户
                    int pf_starCount = PlayerPrefs.GetInt(_coreData.GetPFCoinString(), 0);
                    int pf_unlockStage = PlayerPrefs.GetInt(_coreData.GetPFUnlockStageCountString(), 1);

                    if(ES3.RestoreBackup(new ES3Settings())) {
                        Debug.LogWarning("备份存档恢复成功");

                        int restore_unlock = ES3.Load<int>(_coreData.GetES3UnlockStageCountString(), 1);
                        int restore_coin = ES3.Load<int>(_coreData.GetES3CoinString(), 0);

                        ES3.Save<int>(_coreData.GetES3UnlockStageCountString(), Mathf.Max(pf_unlockStage, restore_unlock));
                        ES3.Save<int>(_coreData.GetES3CoinString(), Mathf.Max(pf_starCount, restore_coin));
                    }
                    else {
                        Debug.LogError("那就删了存档，用Unity的数据好过。");
                        ES3.DeleteFile();
                        ES3.Save<int>(_coreData.GetES3UnlockStageCountString(), pf_unlockStage);
                        ES3.Save<int>(_coreData.GetES3CoinString(), pf_starCount);
                    }

                    // The backup is taken after the rebuilt values are saved, so it holds the
                    // repaired state.
                    ES3.CreateBackup();
                }
                
            }
        }
        else {
            // There is no save file. A player missing either PlayerPrefs key gets code 0 and
            // nothing is written. Otherwise code 6 is returned and the file is rebuilt from the
            // backup or from PlayerPrefs, then backed up.
            Debug.LogWarning("文件都没有的吗！");
            // 没有存档文件的
            
            if(!PlayerPrefs.HasKey(_coreData.GetPFCoinString()) || !PlayerPrefs.HasKey(_coreData.GetPFUnlockStageCountString())) {
                // 新用户
                Debug.Log("新玩家咯。");
            }
            else {
                // 老用户
                result = 6;
                Debug.LogWarning("居然不是新玩家，我勒个去。");
                int pf_starCount = PlayerPrefs.GetInt(_coreData.GetPFCoinString(), 0);
                int pf_unlockStage = PlayerPrefs.GetInt(_coreData.GetPFUnlockStageCountString(), 1);
                
                if(ES3.RestoreBackup(new ES3Settings())) {
                    Debug.LogWarning("备份存档恢复成功");

                    int restore_unlock = ES3.Load<int>(_coreData.GetES3UnlockStageCountString(), 1);
                    int restore_coin = ES3.Load<int>(_coreData.GetES3CoinString(), 0);

                    ES3.Save<int>(_coreData.GetES3UnlockStageCountString(), Mathf.Max(pf_unlockStage, restore_unlock));
                    ES3.Save<int>(_coreData.GetES3CoinString(), Mathf.Max(pf_starCount, restore_coin));
                }
                else {
                    Debug.LogError("那就删了存档，用Unity的数据好过。");
                    ES3.Save<int>(_coreData.GetES3UnlockStageCountString(), pf_unlockStage);
                    ES3.Save<int>(_coreData.GetES3CoinString(), pf_starCount);
                }

                ES3.CreateBackup();
            }
        }
        
        return result;
    }
}
