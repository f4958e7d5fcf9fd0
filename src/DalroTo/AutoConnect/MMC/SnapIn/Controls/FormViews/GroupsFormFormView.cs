/*
 * Form view that, after the base refresh, asks its hosted control to refresh when that control
 * implements IControlBase, and otherwise does nothing more.
 */
using System;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls;
using Microsoft.ManagementConsole;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.FormViews
{
    public class GroupsFormFormView : BaseFormView
    {
        protected override void OnRefresh(AsyncStatus status)
        {
            base.OnRefresh(status);

            var control = (control_ as IControlBase);
            if (control != null)
                control.Refresh(EventArgs.Empty);
        }
    }
}
