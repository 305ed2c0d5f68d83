/*
 * Stores the Halloween 2018 event state in ES3 storage: a bought flag, open counters, and the time
 * of the last opening. Every member reads or writes storage on each access, with no cache. Unlike
 * the Christmas module, the bought flag has private accessors, so only this class can read or set
 * it.
 */
using System;
using Dalmevia;

public class MHalloween2018Module : VModule
{
    public const string FBURL1 = "https://www.facebook.com/100000000000001/posts/200000000000001/";
    public const string FBURL2 = "https://www.facebook.com/100000000000001/posts/200000000000002/";

    /// <summary>
    /// Reads false when nothing has been saved.
    /// </summary>
    bool GetIsBoughtItem()
    {
        return ES3.Load("2018hlwpay",false);
    }

    void SetBoughtItem()
    {
        ES3.Save("2018hlwpay",true);
    }

    int AllOpenTimes
    {
        get
        {
            return ES3.Load("2018hlwopen", 0);
        }

        set
        {
            ES3.Save("2018hlwopen", value);
        }
    }

    int HomeOpenTimes
    {
        get
        {
            return ES3.Load("2018hlwopHome", 0);
        }

        set
        {
            ES3.Save("2018hlwopHome", value);
        }
    }

    int OverOpenTime
    {
        get
        {
            return ES3.Load("2018hlwopOver", 0);
        }

        set
        {
            ES3.Save("2018hlwopOver", value);
        }
    }

    int ShopOpenTime
    {
        get
        {
            return ES3.Load("2018hlwopShop", 0);
        }

        set
        {
            ES3.Save("2018hlwopShop", value);
        }
    }

    DateTime LastOpenTime
    {
        get
        {
            // With nothing saved, reads as one hour before now, so elapsed-time checks pass on
            // first use.
            return ES3.Load("2018hlwopTime", DateTime.Now.AddHours(-1));
        }

        set
        {
            ES3.Save("2018hlwopTime", value);
        }
    }
}
