using System;

namespace DependencyParse.Library
{
    /// <summary>
    /// Describes one interface found on a type.
    /// </summary>
    public class InterfaceEntity
    {
        private readonly Type mType;

        public InterfaceEntity(Type type)
        {
            mType = type;
        }

        public Type Type
        {
            get { return mType; }
        }
    }
}
