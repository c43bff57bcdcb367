/*
 * Converts a DateTime to whole seconds since the Unix epoch, turning Local values into UTC first.
 */
using System;

public static class DateTimeExtension
{
    private static readonly DateTime _origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static int ToUnixTimestamp(this DateTime dateTime)
    {
        return (int)((dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime) - _origin).TotalSeconds;
    }
}
