using System;

public static class ReflectionUtil
{
    /// <summary>
    /// A maker of new instances of aType, through its parameterless constructor.
    /// </summary>
    public static Func<object> GetClassFromType(Type aType)
    {
        return () => Activator.CreateInstance(aType);
    }
}
