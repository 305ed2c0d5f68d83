using System;
using System.Collections.Generic;

/// <summary>
/// Stars, best score and play count of every level, by level index, saved as one JSON string. A
/// level never written reads 0; writing past the end grows the lists with zeros.
/// </summary>
[Serializable]
public class LevelsStateToJson
{
    public List<int> stars = new List<int>();
    public List<int> scores = new List<int>();
    public List<int> counts = new List<int>();

    public int GetLevelStars(int index)
    {
        return Get(stars, index);
    }

    public void ChageLevelStars(uint index, uint value)
    {
        Set(stars, (int)index, (int)value);
    }

    public int GetLevelScore(int index)
    {
        return Get(scores, index);
    }

    public void ChageLevelScore(uint index, uint value)
    {
        Set(scores, (int)index, (int)value);
    }

    public int GetLevelCount(int index)
    {
        return Get(counts, index);
    }

    public void AddLevelCount(uint index)
    {
        Set(counts, (int)index, Get(counts, (int)index) + 1);
    }

    private static int Get(List<int> list, int index)
    {
        return index >= 0 && index < list.Count ? list[index] : 0;
    }

    private static void Set(List<int> list, int index, int value)
    {
        while (list.Count <= index)
        {
            list.Add(0);
        }
        list[index] = value;
    }
}
