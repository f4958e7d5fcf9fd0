/*
 * Form view for sub forms. It adds an Edit action that opens the editor of a hosted
 * PreviewGridFormControl and passes other actions to the base FormView. It also forwards refreshes
 * to a control implementing IControlBase.
 */
using Microsoft.ManagementConsole;
using Action = Microsoft.ManagementConsole.Action;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls;
using System;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.FormViews
{
    public class SubFormFormView : BaseFormView
    {
        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);
            ActionsPaneItems.Add(new Action(Resources.CONTEXT_Edit_Edit, Resources.CONTEXT_Edit_Edit, -1, "CONTEXT_Edit_Edit"));
        }

        protected override void OnRefresh(AsyncStatus status)
        {
            base.OnRefresh(status);
            (control_ as IControlBase)?.Refresh(EventArgs.Empty);
        }

        protected override void OnAction(Action action, AsyncStatus status)
        {
            if (action.Tag is string tag && tag == "CONTEXT_Edit_Edit")
            {
                (control_ as PreviewGridFormControl)?.OpenEditor();
                // Returning here keeps the handled Edit action from also reaching the base
                // handler.
                return;
            }
            base.OnAction(action, status);
        }
    }
}
