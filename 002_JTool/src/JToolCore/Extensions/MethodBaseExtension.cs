/*
 * Extension methods that read reflection naming patterns: the reflected type's name (falling back
 * to the runtime type of the method object), whether a special-name method is a property getter,
 * setter or type initializer, and the property name behind an accessor.
 */
namespace System.Reflection;

public static class MethodBaseExtension
{
    public static string TypeName(this MethodBase m)
    {
        return m.ReflectedType?.Name ?? m.GetType().Name;
    }

    public static string PropertyName(this MethodBase m)
    {
        if (m == null || !m.IsSpecialName || string.IsNullOrWhiteSpace(m.Name) || (!m.IsGetter() && !m.IsSetter()))
        {
            return null;
        }

        // Drops the four-character get_ or set_ prefix, so get_Title gives Title.
        return m.Name[4..];
    }

    public static bool IsGetter(this MethodBase m)
    {
        return m.IsSpecialName && m.Name.StartsWith("get_");
    }

    public static bool IsSetter(this MethodBase m)
    {
        return m.IsSpecialName && m.Name.StartsWith("set_");
    }

    public static bool IsTypeInitializer(this MethodBase m)
    {
        return m.IsSpecialName && m.Name == ConstructorInfo.TypeConstructorName;
    }
}
