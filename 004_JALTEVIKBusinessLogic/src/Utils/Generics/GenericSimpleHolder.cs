using System;
using System.Collections.Generic;
using System.Linq;

namespace JALTEVIK.Utils.Generics
{
    /// <summary>
    /// A registry of values by key; a later value for the same key replaces the earlier one.
    /// </summary>
    public abstract class GenericSimpleHolder<TKey, TValue>
    {
        protected readonly Dictionary<TKey, TValue> _collection = new Dictionary<TKey, TValue>();
        private readonly bool _throwIfMissing;

        /// <param name="throwIfMissing">true: GetValue of a missing key throws; false: gives default(TValue)</param>
        protected GenericSimpleHolder(bool throwIfMissing)
        {
            _throwIfMissing = throwIfMissing;
        }

        protected void SetValue(TKey key, TValue value)
        {
            lock (_collection)
                _collection[key] = value;
        }

        protected TValue GetValue(TKey key)
        {
            TValue value;
            lock (_collection)
                if (_collection.TryGetValue(key, out value) || !_throwIfMissing)
                    return value;
            throw new KeyNotFoundException(key.ToString());
        }
    }

    public static class TypeExtensions
    {
        public static bool ImplementsInterface(this Type type, Type interfaceType)
        {
            return type.GetInterfaces().Contains(interfaceType);
        }
    }
}
