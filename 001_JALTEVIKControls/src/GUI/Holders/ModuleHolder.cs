/*
 * Lazy registry of navigation modules keyed by type and shared across the process. The first
 * request for a type creates the module and wraps it in a ModuleEntry; later requests return that
 * same entry.
 */
using System;
using GUI.Client;
using JALTEVIK.Utils.Generics;

namespace GUI.Holders
{
    /// <summary>
    /// Модули навигации программы по их типу; модуль создается при первом обращении
    /// </summary>
    public class ModuleHolder : GenericSimpleHolder<Type, ModuleHolder.ModuleEntry>
    {
        public static readonly ModuleHolder Instance = new ModuleHolder();

        private ModuleHolder() : base(false)
        {
        }

        public ModuleEntry this[Type moduleType]
        {
            get
            {
                // Checking and storing under one lock means two threads asking for the same type
                // get the same module.
                lock (_collection)
                {
                    var entry = GetValue(moduleType);
                    if (entry == null)
                        SetValue(moduleType, entry = new ModuleEntry((ModuleBase)Activator.CreateInstance(moduleType)));
                    return entry;
                }
            }
        }

        public class ModuleEntry
        {
            public ModuleEntry(ModuleBase module)
            {
                Module = module;
            }

            public ModuleBase Module { get; private set; }
        }
    }
}
