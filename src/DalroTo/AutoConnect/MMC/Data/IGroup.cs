/*
 * Declares a named group of items in untyped and generic forms.
 */
namespace DalroTo.AutoConnect.MMC.Data
{
    using System.Collections;
    using System.Collections.Generic;
    using DalroTo.MMC.CoreUI.Types;

    public interface IGroup
    {
        [Referenced]
        string Name { get; set; }

        IList Items { get; }
    }

    public interface IGroup<T>
        : IGroup
    {
        /// <summary>
        /// Hides the untyped IList Items with a typed List&lt;T&gt;.
        /// </summary>
        new List<T> Items { get; }
    }
}
