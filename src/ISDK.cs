/// <summary>
/// The SDK SDKManager drives: the ad calls of IAdSDK, payment included.
/// </summary>
public interface ISDK : IAdSDK
{
}
