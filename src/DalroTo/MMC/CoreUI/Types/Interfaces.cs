/*
 * UI-side contracts for error icons, bags of custom properties, and field validation results that
 * can combine several flags.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Windows.Forms.ComponentModel;

namespace DalroTo.MMC.CoreUI.Types
{
   public enum ErrorIcon
   {
      Error,
      Info
   }

   public interface ICustomProperties
   {
      [Browsable(false)]
      IDictionary<string, object> CustomProperties { get; set; }
   }

   /// <summary>
   /// Flags combine, so FieldInvalid | ValueNotUnique is 0x9. Ok is zero, so test with == Ok,
   /// because HasFlag(Ok) is true for every value.
   /// </summary>
   [System.Flags]
   public enum ValidationResult
   {
      Ok = 0x0,
      FieldInvalid = 0x1,
      EntityNeedsValidation = 0x2,
      GroupNeedsValidation = 0x4,
      ValueNotUnique = 0x8
   }

   // Validates a property of a data entity object.
   public interface IValidateField
   {
      /// <summary>
      /// The candidate value is passed before it is assigned, so a rejected value can be refused
      /// without changing the entity.
      /// </summary>
      ValidationResult Validate(object dataEntity, string propertyName, 
         object futureValue, object dataSource, out string errorText);
   }
}
