/*
 * Keeps app-wide values in one static dictionary keyed by string and shared by every caller.
 */
using System.Collections.Generic;

namespace Expert.Kassa.Util
{
    /// <summary>
    /// Значения, общие для всего приложения, например текущий пользователь ("currentUser")
    /// </summary>
    public static class ApplicationState
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void SetValue(string key, object value)
        {
            values[key] = value;
        }

        public static T GetValue<T>(string key)
        {
            // An absent key gives default(T), e.g. null for classes; a stored value of another
            // type throws InvalidCastException.
            return values.TryGetValue(key, out object value) ? (T)value : default(T);
        }
    }
}
