/// <summary>
/// Four crawl posture states, including the in-between states SittingDown and StandingUp.
/// </summary>
public enum CrawlingState
{
    Standing,
    SittingDown,
    Crawling,
    StandingUp
}
