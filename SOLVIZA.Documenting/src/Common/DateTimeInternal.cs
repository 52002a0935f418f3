namespace SOLVIZA.Documenting.Common
{
    /// <summary>
    /// How far back a search looks at a task's creation or update time.
    /// </summary>
    public enum DateTimeInternal
    {
        allTime,
        aDay,
        aWeek,
        aMonth,
        threeMonths,
        sixMonths,
        aYear
    }
}
