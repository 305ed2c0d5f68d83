/*
 * Static accessors for game modules. Each accessor caches the module fetched from
 * Dalmevia.VEntry.instance. It fetches the module again whenever the cached reference is null or
 * reports isDestroyed. Callers therefore get a live instance after a module is torn down and
 * recreated, without a lookup on every call.
 */
using UnityEngine;

public static class MM
{
    #region Cache

    /// <summary>
    /// One cache slot per accessor; only the matching method below sets it.
    /// </summary>
    private static MObvevanModule _mObvevanModule;
    private static MTimeModule _mMTimeModule;
    private static MPromotionModule _mPromotionModule;
    private static MDataAssetModule _mDataAssetModule;
    private static MTaskModule _mTaskModule;
    private static MChristmas2018Module _mChristmas2018Module;

    #endregion

    #region ModuleAcess

    public static MObvevanModule MObvevanModule()
    {
        // A destroyed module is replaced on the next call rather than returned. The same check
        // repeats in every accessor below.
        if (_mObvevanModule == null || _mObvevanModule.isDestroyed)
        {
            _mObvevanModule = Dalmevia.VEntry.instance.GetModule<MObvevanModule>();
        }

        return _mObvevanModule;
    }

    public static MTimeModule MTimeModule()
    {
        if (_mMTimeModule == null || _mMTimeModule.isDestroyed)
        {
            _mMTimeModule = Dalmevia.VEntry.instance.GetModule<MTimeModule>();
        }

        return _mMTimeModule;
    }

    public static MPromotionModule MPromotionModule()
    {
        if (_mPromotionModule == null || _mPromotionModule.isDestroyed)
        {
            _mPromotionModule = Dalmevia.VEntry.instance.GetModule<MPromotionModule>();
        }

        return _mPromotionModule;
    }

    public static MDataAssetModule MDataAssetModule()
    {
        if (_mDataAssetModule == null || _mDataAssetModule.isDestroyed)
        {
            _mDataAssetModule = Dalmevia.VEntry.instance.GetModule<MDataAssetModule>();
        }

        return _mDataAssetModule;
    }

    public static MTaskModule MTaskModule()
    {
        if (_mTaskModule == null || _mTaskModule.isDestroyed)
        {
            _mTaskModule = Dalmevia.VEntry.instance.GetModule<MTaskModule>();
        }

        return _mTaskModule;
    }

	public static MChristmas2018Module MChristmas2018Module()
	{
		if (_mChristmas2018Module == null || _mChristmas2018Module.isDestroyed)
		{
			_mChristmas2018Module = Dalmevia.VEntry.instance.GetModule<MChristmas2018Module>();
		}

		return _mChristmas2018Module;
	}

    #endregion
}
