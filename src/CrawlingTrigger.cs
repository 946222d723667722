/// <summary>
/// Five triggers for changing crawl posture, including a head hit.
/// </summary>
public enum CrawlingTrigger
{
    Toggle,
    ForceCrouch,
    ForceStandUp,
    HeadHit,
    ExpectedHeightReached
}
