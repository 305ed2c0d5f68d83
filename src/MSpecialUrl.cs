/// <summary>
/// Three link constants for terms, privacy and subscription pages, compiled into callers as literal
/// strings.
/// </summary>
public static class MSpecialURL
{
    public const string TermsOfService = "https://legal.example/terms-of-service";
    public const string TermsOfPrivacyPolicy = "https://legal.example/privacy-policy";
    public const string TermsOfSubscrition = "https://legal.example/auto-renewable-subscription";
}
