using System.Reflection;

/// <summary>
/// Reads a control's private field, as the tests reach the parts of a form that its code keeps to
/// itself (used with <c>using static TestFields;</c>).
/// </summary>
internal static class TestFields
{
    internal static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }
}
