/*
 * Contracts for grid user controls: typed cloning, cell templates with a parameter and
 * discriminator, data-source binding, hint text, and a row/column quick-watch source.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;

namespace DalroTo.MMC.CoreUI.UserControls
{
   public interface IClonableData
   {
      /// <summary>
      /// The caller picks the result type through the type argument.
      /// </summary>
      T Clone<T>();
   }

   public interface IDataGridViewCellTemplate
   {
      object Parameter { get; set; }
      object Discriminator { get; set; }
   }

   public interface IGridView
   {
      bool Initialized { get; set; }
      /// <summary>
      /// When bWorkOnCopy is omitted, it defaults to true.
      /// </summary>
      void ApplyDataSource(Enum entityType, object dataSource, bool bWorkOnCopy = true);
   }

   public interface IPropertyHintGenerator
   {
      /// <summary>
      /// bIsHeader lets one generator supply different hints for column headers and for cells.
      /// </summary>
      string GetHint(object data, string propertyName, bool bIsHeader);
   }

   public interface IQuickWatchElements
   {
      /// <summary>
      /// Together with GetMaxColumn, this bounds the row and column indexes passed to the other
      /// members.
      /// </summary>
      int GetMaxRow();
      int GetMaxColumn();
      string GetKey(int row, int col);
      object GetValue(int row, int col);
      object GetIdentifierFor(int row, int col);
      Font GetStyleFont(int row, int col);
      bool GetStyleDrawLine(int row, int col);
   }
}
