using System;

namespace GameLib
{
    /// <summary>
    /// Marks a config field that the server sends as text: split by the first separator, then
    /// each part by the rule given (e.g. "|", "split|," turns "1,2|3,4" into [[1,2],[3,4]]).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ServerSplitAttribute : Attribute
    {
        public readonly string Separator;
        public readonly string PartRule;

        public ServerSplitAttribute(string separator, string partRule)
        {
            Separator = separator;
            PartRule = partRule;
        }
    }
}
