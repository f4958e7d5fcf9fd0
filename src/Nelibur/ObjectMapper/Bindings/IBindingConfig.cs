/*
 * Configures a mapping between two types: bind a source member to a target member, give a target
 * member a type, or ignore a source member.
 */
namespace Nelibur.ObjectMapper.Bindings
{
    using System;
    using System.Linq.Expressions;

    public interface IBindingConfig<TSource, TTarget>
    {
        void Bind(Expression<Func<TSource, object>> source, Expression<Func<TTarget, object>> target);
        void Bind(Expression<Func<TTarget, object>> target, Type targetType);
        void Ignore(Expression<Func<TSource, object>> expression);
    }
}
