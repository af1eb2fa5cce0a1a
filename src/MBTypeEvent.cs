/// <summary>
/// Continent ranks an answer can grant, in rising order. The popup uses the value as the index of
/// the continent's portrait.
/// </summary>
public enum MBTypeEvent
{
    MB_EVENT_CONTINENT_APPRENTICE = 0,
    MB_EVENT_CONTINENT_MASTERBAKER = 1,
    MB_EVENT_CONTINENT_METALLURGIST = 2
}
