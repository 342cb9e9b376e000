namespace EvneRex
{
    public static class ReflectionHelper
    {
        /// <summary>
        /// Reads a public or non-public instance property by name; null when the object or the
        /// property is missing.
        /// </summary>
        public static object GetPropertyValue(object obj, string propertyName)
        {
            return obj?.GetType().GetProperty(propertyName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)?.GetValue(obj);
        }
    }
}
