/*
 * Computes reward values for rewarded videos. It picks the sheet row for a day number, splits a
 * daily total into four box rewards drawn from fixed steps, draws weighted random indexes, and
 * rounds scaled rewards to multiples of 5, randomly bumped up by 5. All randomness uses
 * UnityEngine.Random, except the shuffle, which uses System.Random.
 */
using Dalmevia;
using UnityEngine;
using System;
using System.Collections.Generic;

public static class MVideoRewardUtil
{
    /// <summary>
    /// Top reward value: ChangeNumToBase5 and GetOtherBoxRewardC return it for inputs of 50 or
    /// more, and MFreegemPanel shows it in its tip text.
    /// </summary>
    public const int MAXRewardNum = 50;
    /// <summary>
    /// MFreegemPanel disables its watch button once the video count reaches this value, and
    /// ChangeNumToBase5 uses it as its 15 threshold.
    /// </summary>
    public const int MAXVideoCount = 15;
    /// <summary>
    /// Days 1 to 4 map to rows 10001 to 10004, and day 5 or later to row 10005. Day 0 or a negative
    /// day logs an error and also returns row 10005.
    /// </summary>
    public static AdvideoRowData GetRowDataFromDay(AdvideoSheetData sheet,int day)
    {
        if (day>=5)
        {
           
            return sheet.GetRowData(10005);
        }
        else
        {
            switch (day)
            {
                case 1:
                    return sheet.GetRowData(10001);
                case 2:
                    return sheet.GetRowData(10002);
                case 3:
                    return sheet.GetRowData(10003);
                case 4:
                    return sheet.GetRowData(10004);
                default:
                    Debug.LogError("咋回事啊小老弟,日子都算错了");
                    return sheet.GetRowData(10005);
            }
        }
       
    }

    /// <summary>
    /// Candidate box values: index 0 (10) is the smallest and index 5 (40) the largest, and
    /// FillOtherReward uses both as bounds.
    /// </summary>
    static int[] BaseTop4Num= { 10,15,20,25,30,40};

    /// <summary>
    /// Seeds the list with maxProbTime entries of 40, lets FillOtherReward add values, shuffles,
    /// and returns the first four. For example, total 100 with maxProbTime 1 gives [40]; a draw of
    /// 25 leaves 35 over two slots, a draw of 15 fits, and the last slot takes 100-80=20, giving a
    /// shuffle of [40,25,15,20]. With maxProbTime of 4 or more, one extra entry equal to the total
    /// minus the seeded sum is still appended before the shuffle.
    /// </summary>
    public static int[] getVideoRewardResult(int dailyTop4Reward, int maxReward, int maxProbTime)
    {
        List<int> innner = new List<int>();
        int intPreReawrd = 0;
        for (int i = 0; i < maxProbTime; i++)
        {
            intPreReawrd += 40;
            innner.Add(40);
        }
        FillOtherReward(innner, intPreReawrd, dailyTop4Reward);
        RandomList(innner);
        int[] result=new int[4];
        for (int i = 0; i < 4; i++)
        {
            result[i]= innner[i];
        }
        return result;
    }
    /// <summary>
    /// Adds one value per call and recurses until four exist. When one slot or fewer remains, the
    /// value is simply what is left of the total.
    /// </summary>
    static void FillOtherReward(List<int> innner, int lastPreReawrd,int dailyTop4Reward)
    {
        int remainCount = 4-(innner.Count);
        Debug.Log("remainCount ="+ remainCount);
        int remainReward =dailyTop4Reward- lastPreReawrd;
        Debug.Log("remainReward =" + remainReward);
        int randomIndexValue=20;
        if (remainCount <= 1)
        {
            randomIndexValue= dailyTop4Reward - lastPreReawrd;

            if (randomIndexValue<0)
            {
                Debug.LogError("wwwww");
            }
            Debug.Log("llllll");
        }
        else
        {
            Debug.Log("qqqqqq");
            // A drawn value is kept only if the remaining slots can still be filled with values
            // from 10 to 40. That means value+40*(slots-1) must reach the remainder and
            // value+10*(slots-1) must not exceed it.
            do
            {
                randomIndexValue = BaseTop4Num[UnityEngine.Random.Range(0, 6)];
            }
            while ((randomIndexValue + BaseTop4Num[5] * (remainCount - 1)) < remainReward || (randomIndexValue + BaseTop4Num[0] * (remainCount - 1)) > remainReward);
        }
        innner.Add(randomIndexValue);

        lastPreReawrd += randomIndexValue;
        if (innner.Count >= 4)
        {
            return;
        }
        else
        {
            // The fourth value is the exact remainder, not drawn from BaseTop4Num, so the four
            // values sum to dailyTop4Reward. An error is logged when that remainder is negative.
            if (innner.Count == 3)
            {
                int value = dailyTop4Reward - lastPreReawrd;
                if (value<0)
                {
                    Debug.LogError("xxxx");
                }
                innner.Add(value);
                return;
            }else
                FillOtherReward(innner, lastPreReawrd,dailyTop4Reward);
        }
    }

    #region 洗牌
    /// <summary>  
    /// 洗牌算法  
    /// </summary>  
    static void RandomList(List<int> list)
    {
        // Walks from the end and swaps each position i with a random index n in [0, i), since
        // Next(i) excludes i.
        for (int i = list.Count - 1; i > 0; i--)
        {
            System.Random r = new System.Random();
            //获取随机数  
            int n = r.Next(i);
            //交换2个数  
            int temp = list[n];
            list[n] = list[i];
            list[i] = temp;
        }
    }
    #endregion

    /// <summary>
    /// 根据概率随机index
    /// </summary>
    public static int GetAfter5Reward(AdvideoRowData rowData)
    {
       // Each After5ProbList entry holds a reward at list[0] and its weight at list[1]. The weight
       // array is built in the same order, so the chosen index maps back to the same entry.
       int count=rowData.After5ProbList.Count;
        uint[] probArray=new uint[count];
        for (int i = 0; i < count; i++)
        {
            probArray[i] = (uint)rowData.After5ProbList[i].list[1];
        }
        int index= GetIndexByProb(probArray);
        return rowData.After5ProbList[index].list[0];
        
    }
    /// <summary>
    /// 根据概率随机index
    /// </summary>
    public static int GetIndexByProb(List<uint> prob)
    {
        int index = 0;

        int n = prob.Count;
        uint total = 0;

        //总概率
        for (int i = 0; i < n; i++)
        {
            total += prob[i];
        }

        //总概率内随机
        int f = UnityEngine.Random.Range(0, (int)total + 1);

        //根据随机数在所有概率中的索引
        uint sum = 0;

        // Returns the first index whose cumulative weight reaches f. For example, weights [1,3]
        // give total 4: f of 0 or 1 picks 0, and f of 2 to 4 picks 1. An empty list returns 0.
        for (int i = 0; i < n; i++)
        {
            if (f <= (sum + prob[i]))
            {
                index = i;

                break;
            }
            else
            {
                sum += prob[i];
            }
        }

        return index;
    }
    /// <summary>
    /// 根据概率随机index
    /// </summary>
    public static int GetIndexByProb(uint[] prob)
    {
        int index = 0;

        int n = prob.Length;
        // A single weight returns index 0 without drawing. Otherwise this works the same as the
        // List overload.
        if (n==1)
        {
            return 0;
        }
        uint total = 0;

        //总概率
        for (int i = 0; i < n; i++)
        {
            total += prob[i];
        }

        //总概率内随机
        int f = UnityEngine.Random.Range(0, (int)total+1);

        //根据随机数在所有概率中的索引
        uint sum = 0;

        for (int i = 0; i < n; i++)
        {
            if (f <= (sum + prob[i]))
            {
                index = i;

                break;
            }
            else
            {
                sum += prob[i];
            }
        }

        return index;
    }



    /// <summary>
    /// Below MAXRewardNum the base is scaled by a random factor in [0.5, 1.7], otherwise by one in
    /// [0.3, 0.5], before rounding. For example, base 20 times 1.2 gives 24, which falls in band 20
    /// and returns 20 or 25.
    /// </summary>
    public static int GetOtherBoxRewardB(int baseReward)
    {
        int result = 10;
        if (baseReward < MVideoRewardUtil.MAXRewardNum)
        {
            result= ChangeNumToBase5(baseReward * UnityEngine.Random.Range(0.5f, 1.7f));
        }
        else
        {
            result= ChangeNumToBase5(baseReward * UnityEngine.Random.Range(0.3f , 0.5f));
        }
        return result;

    }
    /// <summary>
    /// Below MAXRewardNum the value 30+20*r lies in [30, 50] before rounding, so the result is 30
    /// to 50; otherwise it is MAXRewardNum.
    /// </summary>
    public static int GetOtherBoxRewardC(int baseReward)
    {
        int result = 10;
        if (baseReward < MVideoRewardUtil.MAXRewardNum)
        {
            result = ChangeNumToBase5(30+20*UnityEngine.Random.Range(0f, 1f));
        }
        else
        {
            result = MVideoRewardUtil.MAXRewardNum;
        }
        return result;
    }
    /// <summary>
    /// Drops num into the highest 5-step band it reaches, from 5 to 45, and lets RandomToUpOrSelf
    /// add 5 half the time. For example, 37.2 becomes 35 or 40, and anything below 10 becomes 5 or
    /// 10. Any value of 50 or more returns exactly 50.
    /// </summary>
    public static int ChangeNumToBase5(float num)
    {
        int result = 10;
        if (num >= 50)
        {
            result = MVideoRewardUtil.MAXRewardNum;
        }else
        if (num >= 45)
        {
            result = RandomToUpOrSelf(45);
        }else
        if (num >= 40)
        {
            result = RandomToUpOrSelf(40);
        }else
        if (num >= 35)
        {
            result = RandomToUpOrSelf(35);
        }else
        if (num >= 30)
        {
            result = RandomToUpOrSelf(30);
        }else
        if (num >= 25)
        {
            result = RandomToUpOrSelf(25);
        }else
        if (num >= 20)
        {
            result = RandomToUpOrSelf(20);
        }
        else
        if (num >= MAXVideoCount)
        {
            result = RandomToUpOrSelf(15);
        }
        else
        if (num >= 10)
        {
            result = RandomToUpOrSelf(10);
        }
        else
        {
            result = RandomToUpOrSelf(5);
        }
        return result;
    }

    /// <summary>
    /// Random.Range(0, 2) returns 0 or 1, so min and min+5 are each returned about half the time.
    /// </summary>
    static int RandomToUpOrSelf(int min) { 
    if(  UnityEngine.Random.Range(0, 2) == 1)
    {
       
            return min+5;
        }
        return min;
    }

    
}
