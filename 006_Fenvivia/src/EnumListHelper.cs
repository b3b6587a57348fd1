/*
 * Builds and caches, for each enum type, a map from every member's Description attribute text, or
 * its name when it has none, back to the member name, so display text can be turned back into an
 * enum name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;

namespace Fenvivia
{
    public static class EnumListHelper
    {
        private static Dictionary<Type, Dictionary<string, string>> _cache = new Dictionary<Type, Dictionary<string, string>>();
        /// <summary>
        /// 取得 enum 說明字串及名稱的 Dictionary
        /// </summary>
        public static Dictionary<string, string> GetDescEnumDictionary(Type enumType)
        {
            if (_cache.ContainsKey(enumType))
                return _cache[enumType];

            Dictionary<string, string> dict = new Dictionary<string, string>();
            foreach (string item in Enum.GetNames(enumType))
            {
                FieldInfo fieldInfo = enumType.GetField(item);
                DescriptionAttribute[] descriptions = (DescriptionAttribute[])(fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false));

                // When two members share a description, the member that comes later in GetNames
                // order overwrites the earlier one under the same key.
                dict[descriptions.Length > 0 ? descriptions[0].Description : item] = item;
            }

            _cache.Add(enumType, dict);
            return dict;
        }
    }
}
