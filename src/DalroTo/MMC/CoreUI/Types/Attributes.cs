using System;

namespace DalroTo.MMC.CoreUI.Types
{
	// Metadata the grids, editors and converters read from the entities' properties and classes.

	/// <summary>Width of the property's grid column, in pixels.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class DefaultColumnWidthAttribute : Attribute
	{
		public DefaultColumnWidthAttribute(int width) { Width = width; }
		public int Width { get; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class MinimumColumnWidthAttribute : Attribute
	{
		public MinimumColumnWidthAttribute(int width) { Width = width; }
		public int Width { get; }
	}

	/// <summary>Height of the property's row in an editor, in pixels.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class DefaultRowHeightAttribute : Attribute
	{
		public DefaultRowHeightAttribute(int height) { Height = height; }
		public int Height { get; }
	}

	/// <summary>Whether the property's column shows before the user chooses.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class DefaultColumnVisibilityAttribute : Attribute
	{
		public DefaultColumnVisibilityAttribute(bool visible) { Visible = visible; }
		public bool Visible { get; }
	}

	/// <summary>Whether the user may hide the property's column.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ColumnHideabilityAttribute : Attribute
	{
		public bool Hideable { get; set; } = true;
	}

	/// <summary>The key of the resource string shown in the property's empty text box.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class CueBannerAttribute : Attribute
	{
		public CueBannerAttribute(string resourceKey) { Text = resourceKey; }
		public string Text { get; }
	}

	/// <summary>An IValidateField that checks a value before it is set.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class FieldValidatorCallbackAttribute : Attribute
	{
		public FieldValidatorCallbackAttribute(Type callbackType) { CallbackType = callbackType; }
		public Type CallbackType { get; }
	}

	/// <summary>A key under which the filter box searches the property, and the ISearchFilter that compares.</summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public sealed class FilterKeyAttribute : Attribute
	{
		public FilterKeyAttribute(string key, Type searchFilter = null)
		{
			Key = key;
			FilterType = searchFilter;
		}

		public string Key { get; }
		public Type FilterType { get; }
	}

	/// <summary>A filter key for one bit of a bitmask property, shown as its own column.</summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public sealed class BitmaskFilterKeyAttribute : Attribute
	{
		public BitmaskFilterKeyAttribute(string key, int bitmask, string columnName, Type searchFilter)
		{
			Key = key;
			Bitmask = bitmask;
			ColumnName = columnName;
			FilterType = searchFilter;
		}

		public string Key { get; }
		public int Bitmask { get; }
		public string ColumnName { get; }
		public Type FilterType { get; }
	}

	/// <summary>The grid cell (an IDataGridViewCellTemplate) that shows the property.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class MappingGridCellTemplate : Attribute
	{
		public MappingGridCellTemplate(Type cellType) { Type = cellType; }
		public Type Type { get; }
		public Type Parameter { get; set; }
		public object Discriminator { get; set; }
	}

	/// <summary>The IDisplayableValueFilter that turns the property's value into what is shown.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class TypeFilterAttribute : Attribute
	{
		public TypeFilterAttribute(Type filterType) { FilterType = filterType; }
		public Type FilterType { get; }
	}

	/// <summary>Other entities refer to this one by the property's value.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ReferencedAttribute : Attribute
	{
	}

	/// <summary>The property holds a reference to the named property of another entity type.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ReferencesAttribute : Attribute
	{
		public ReferencesAttribute(Type type, string property)
		{
			Type = type;
			Property = property;
		}

		public Type Type { get; }
		public string Property { get; }
	}

	/// <summary>The value a new entity starts with.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class DefaultCellValueAttribute : Attribute
	{
		public DefaultCellValueAttribute(object value) { Value = value; }
		public object Value { get; }
	}

	/// <summary>An IAccumulator that sums up a collection property by one property of its items.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class AccumulateCollectionAttribute : Attribute
	{
		public AccumulateCollectionAttribute(Type accumulator, string propertyName)
		{
			Type = accumulator;
			PropertyName = propertyName;
		}

		public Type Type { get; }
		public string PropertyName { get; }
	}

	/// <summary>The type the property's value is shown and edited as.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class InterpretAsTypeAttribute : Attribute
	{
		public InterpretAsTypeAttribute(Type targetType) { TargetType = targetType; }
		public Type TargetType { get; }
	}

	/// <summary>A column name of the CSV import that fills the property.</summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class CommaSeperatedValueNameAttribute : Attribute
	{
		public CommaSeperatedValueNameAttribute(string name) { Name = name; }
		public string Name { get; }
	}

	/// <summary>A CSV column that sets one bit of a bitmask property.</summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public sealed class CommaSeperatedValueBitmaskAttribute : CommaSeperatedValueNameAttribute
	{
		public CommaSeperatedValueBitmaskAttribute(string name, int mask) : base(name) { Mask = mask; }
		public int Mask { get; }
	}

	/// <summary>The ISelectionHelper and its data source (built from server name and IDataSource) that offer values for the property.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class EditorSelectionHelperAttribute : Attribute
	{
		public EditorSelectionHelperAttribute(Type filterGenerator, Type sourceGenerator)
		{
			FilterGenerator = filterGenerator;
			SourceGenerator = sourceGenerator;
		}

		public Type FilterGenerator { get; }
		public Type SourceGenerator { get; }
	}

	/// <summary>The IGroupEditorHints that adapt the group editor to a group type.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class GroupEditorHintAttribute : Attribute
	{
		public GroupEditorHintAttribute(Type hintType) { HintType = hintType; }
		public Type HintType { get; }
	}

	/// <summary>An IPropertySplitter that shows the property as several columns of the atomic type.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class SplitPropertyAttribute : Attribute
	{
		public SplitPropertyAttribute(Type splitter, Type atomicType, params string[] names)
		{
			SplitFilter = splitter;
			AtomicType = atomicType;
			Names = names;
		}

		public Type SplitFilter { get; }
		public Type AtomicType { get; }
		public string[] Names { get; }
	}

	/// <summary>A validator of the whole property.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ValidationAttribute : Attribute
	{
		public ValidationAttribute(Type validator) { ValidatorType = validator; }
		public Type ValidatorType { get; }
	}
}
