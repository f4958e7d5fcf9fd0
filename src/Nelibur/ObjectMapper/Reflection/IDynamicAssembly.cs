/*
 * Declares defining new types, each with a parent type, and saving the assembly.
 */
namespace Nelibur.ObjectMapper.Reflection
{
    using System;
    using System.Reflection.Emit;

    internal interface IDynamicAssembly
    {
        TypeBuilder DefineType(string typeName, Type parentType);
        void Save();
    }
}
