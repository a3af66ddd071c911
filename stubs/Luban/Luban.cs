// Stand-in for the Luban runtime: the base of generated config beans, its load error and the ToString helper.
using System.Collections.Generic;
using System.Linq;

namespace Luban
{
    public abstract class BeanBase
    {
        public abstract int GetTypeId();
    }

    public class SerializationException : System.Exception
    {
        public SerializationException() : base("config data does not match its schema") { }
    }

    public static class StringUtil
    {
        public static string CollectionToString<T>(IEnumerable<T> arr) =>
            arr == null ? "null" : "{" + string.Join(",", arr) + "}";

        public static string CollectionToString<TK, TV>(IDictionary<TK, TV> dic) =>
            dic == null ? "null" : "{" + string.Join(",", dic.Select(kv => kv.Key + ":" + kv.Value)) + "}";
    }
}
