// Stand-in for MyBox's ConditionalFieldAttribute: an inspector-only attribute that does nothing here.
using System;

namespace MyBox
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ConditionalFieldAttribute : Attribute
    {
        public ConditionalFieldAttribute(string fieldToCheck, object compareValue)
        {
        }
    }
}
