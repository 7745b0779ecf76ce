namespace allalor.common.log
{
    /// <summary>
    /// Log levels ordered by rising severity, so a filter keeps a message when filter &lt;= level.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Info,
        Severe,
        Warning,
        Error,
        Fatal,
        Assert
    }
}
