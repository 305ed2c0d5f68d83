/// <summary>
/// Effect sheet keys, each named with its key.
/// </summary>
public enum EffectType
{
    BlockCrashEffect3_LowestRow_10009 = 10009,
    BlockCrashEffect1_10011 = 10011,
}
