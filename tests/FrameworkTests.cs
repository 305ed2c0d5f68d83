/*
 * Checks framework pieces without launching the game: config text parsing, module registration on
 * an entry component, and sheet row lookup by key. The assembly attribute runs all tests in this
 * assembly one after another, so tests that share VEntry.instance and other game-wide state never
 * overlap.
 */
using System;
using Dalmevia;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FrameworkTests
{
    /// <summary>
    /// Gives the tests a public way to call AddModule on a VEntry.
    /// </summary>
    class ProbeEntry : VEntry
    {
        public void Add(VModule m) { AddModule(m); }
    }

    [Fact]
    public void ConfigKeepsValidPairsAndSkipsCommentsAndBadLines()
    {
        VConfig config = new VConfig();
        // The test expects these results: the commented SHOW_LOG line is skipped, spaces around
        // '=' still parse, WWW_SYNC_NUM=3 leaves www_max_num at 10, and the line with no pair, the
        // unknown key and the unparsable number all keep their defaults.
        config.AttachConfigs("// SHOW_LOG=false\r\nUPDATE_MODE = request\nWWW_SYNC_NUM=3\nSHOW_GUI=true\nno pair here\nNOT_A_KEY=1\nTIME_SCALE=x", false);
        Assert.True(config.show_log);
        Assert.Equal(EUpdateMode.Request, config.assets_update_mode);
        Assert.Equal(10, config.www_max_num);
        Assert.True(config.show_gui);
        Assert.Equal(1f, config.time_scale);
        // With true as the second argument, UPDATE_MODE=off is expected to leave the mode at
        // Request.
        config.AttachConfigs("UPDATE_MODE=off", true);
        Assert.Equal(EUpdateMode.Request, config.assets_update_mode);
        Assert.True(config.canGetServerAssets);
    }

    [Fact]
    public void AddModuleReplacesBaseByDerivedAndIgnoresBaseAfterDerived()
    {
        ProbeEntry entry = new GameObject("probe").AddComponent<ProbeEntry>();
        try
        {
            VArchiveModule framework = new VArchiveModule();
            entry.Add(framework);
            entry.Add(new VLoadModule());
            MArchiveModule game = new MArchiveModule();
            // MArchiveModule is found as a VArchiveModule, so adding it destroys the registered
            // base instance and takes its place, and a base added later is ignored.
            entry.Add(game);
            Assert.True(framework.isDestroyed);
            Assert.Same(game, entry.GetModule<VArchiveModule>());
            entry.Add(new VArchiveModule());
            Assert.Same(game, entry.GetModule<VArchiveModule>());
            Assert.NotNull(entry.GetModule<VLoadModule>());
            Assert.Null(entry.GetModule<VUIModule>());
        }
        finally
        {
            UnityEngine.Object.DestroyImmediate(entry.gameObject);
        }
    }

    [Fact]
    public void SheetRowLookupByKeyFirstDuplicateWins()
    {
        SceneSheetData sheet = ScriptableObject.CreateInstance<SceneSheetData>();
        // Key 10001 appears twice, and the first row (maxContentRow 9) must win, so the dictionary
        // ends with two keys.
        JsonUtility.FromJsonOverwrite("{\"_rows\":[{\"key\":10001,\"maxContentRow\":9},{\"key\":10002,\"maxContentRow\":11},{\"key\":10001,\"maxContentRow\":5}]}", sheet);
        Assert.Equal(9, sheet.GetRowData(10001).maxContentRow);
        Assert.Equal(11, sheet.GetRowData(10002u).maxContentRow);
        Assert.Null(sheet.GetRowData(7));
        Assert.Equal(2, sheet.key2RowDataDict.Count);
    }
}
