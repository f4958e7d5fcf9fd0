/*
 * Base for the snap-in's form views. It keeps the hosted Windows Forms control once initialization
 * has run and enables the Print verb on the scope node when shown. It also forwards show and hide
 * to a control implementing IStateChangeNotifyable.
 */
using Microsoft.ManagementConsole;
using System.Windows.Forms;
using DalroTo.MMC.AutoConnect.Data.Tools;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.FormViews
{
    public class BaseFormView : FormView
    {
        protected Control control_;

        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);
            control_ = Control;
        }

        protected override void OnShow()
        {
            ScopeNode.EnabledStandardVerbs |= StandardVerbs.Print;

            if (control_ is IStateChangeNotifyable)
                ((IStateChangeNotifyable)control_).OnShow();
        }

        protected override void OnHide()
        {
            if (control_ is IStateChangeNotifyable)
                ((IStateChangeNotifyable)control_).OnHide();
        }
    }
}
