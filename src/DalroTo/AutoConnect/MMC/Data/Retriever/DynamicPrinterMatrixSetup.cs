/*
 * Exposes one read-only flag, computed from the DefaultPrinter value that the
 * AutoConnectSettingsDataSource base class retrieves.
 */
using System;
using DalroTo.MMC;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.AutoConnect.MMC.Data.Binding;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.MMC.CoreUI;
using DalroTo.AutoConnect.MMC.Data.Retriever;
using DalroTo.MMC.AutoConnect.Data.Retriever;

namespace DalroTo.AutoConnect.MMC.Data.Retriever
{
    class DynamicPrinterMatrixSetup : AutoConnectSettingsDataSource
    {
        public bool IsDynamicPrinterMatrixEnabled
        {
            get 
            {
                var result = GetValue(AutoConnectWmiPropertyType.DefaultPrinter);
                // An array is judged by its first element. The number 4 gives false and any other
                // number gives true, so {0} yields true.
                if (result is object[])
                    return 4 != Convert.ToInt32((result as object[])[0]);
                // Any non-array value, null included, is logged and treated as enabled.
                Log.Err(string.Format("DefaultPrinter is expected to be an array, but it is {0}", result?.GetType()), "IsDynamicPrinterMatrixEnabled");
                return true;
            }
        }

        public DynamicPrinterMatrixSetup(SnapInGlobals globals) : base(globals) { }
    }
}
