/*
 * Gives mapper builders a dynamic assembly, a binding config wrapped in Option for a type pair,
 * and builders looked up by type pair or by parent pair plus member.
 */
namespace Nelibur.ObjectMapper.Mappers
{
    using Nelibur.ObjectMapper.Bindings;
    using Nelibur.ObjectMapper.Core.DataStructures;
    using Nelibur.ObjectMapper.Mappers.Classes.Members;
    using Nelibur.ObjectMapper.Reflection;

    internal interface IMapperBuilderConfig
    {
        IDynamicAssembly Assembly { get; }

        Option<BindingConfig> GetBindingConfig(TypePair typePair);
        MapperBuilder GetMapperBuilder(TypePair typePair);
        MapperBuilder GetMapperBuilder(TypePair parentTypePair, MappingMember mappingMember);
    }
}
