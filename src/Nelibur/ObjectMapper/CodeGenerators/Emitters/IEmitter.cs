/*
 * Declares emitters that write into a code generator, one kind also reporting an object type.
 */
namespace Nelibur.ObjectMapper.CodeGenerators.Emitters
{
    using System;

    internal interface IEmitter
    {
        void Emit(CodeGenerator generator);
    }

    internal interface IEmitterType : IEmitter
    {
        Type ObjectType { get; }
    }
}
