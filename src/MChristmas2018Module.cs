/*
 * Stores the Christmas 2018 event state in ES3 storage: a bought flag, open counters for each
 * place the offer appears, and the time of the last opening. Every property reads or writes
 * storage directly on each access, with no cache. Counters default to 0 when nothing has been
 * saved.
 */
using System;
using Dalmevia;

public class MChristmas2018Module : VModule
{
    public const string FBURL1 = "https://www.facebook.com/100000000000001/posts/200000000000001/";
    public const string FBURL2 = "https://www.facebook.com/100000000000001/posts/200000000000001/";

    /// <summary>
    /// Static, so purchase code can mark the pack as bought without a module instance;
    /// MGoogleUnityIAP calls it when granting the Christmas pack.
    /// </summary>
    public static void SetBoughtItem()
    {
        ES3.Save("2018christmaspay", true);
    }

    int AllOpenTimes
    {
        get
        {
            return ES3.Load("2018christmasopen", 0);
        }

        set
        {
            ES3.Save("2018christmasopen", value);
        }
    }

    int HomeOpenTimes
    {
        get
        {
            return ES3.Load("2018christmasopHome", 0);
        }

        set
        {
            ES3.Save("2018christmasopHome", value);
        }
    }

    int OverOpenTime
    {
        get
        {
            return ES3.Load("2018christmasopOver", 0);
        }

        set
        {
            ES3.Save("2018christmasopOver", value);
        }
    }

    int ShopOpenTime
    {
        get
        {
            return ES3.Load("2018christmasopShop", 0);
        }

        set
        {
            ES3.Save("2018christmasopShop", value);
        }
    }

    /// <summary>
    /// With nothing saved, reads as one hour before the current local time, so a first check
    /// already sees an hour as elapsed.
    /// </summary>
    DateTime LastOpenTime
    {
        get
        {
            return ES3.Load("2018christmasopTime", System.DateTime.Now.AddHours(-1));
        }

        set
        {
            ES3.Save("2018christmasopTime", value);
        }
    }
}
