/*
 * Builds a text box with an attached button, set up either as a filter box or as a browse box.
 * FromTemplate creates the control with a flat, borderless button and then hands it to
 * ApplyPropertiesAccordingToTemplate, which sets the icon, the tooltip and what a click does. The
 * button's Tag holds the ToolTip that every tooltip update goes through.
 */
using System;
using System.Windows.Forms;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.UserControls
{
    /// <remarks>
    /// Warning: use <see cref="FromTemplate"/> to create a <see cref="AutoConnectButtonTextBox"/>
    /// </remarks>
    public class AutoConnectButtonTextBox : ButtonTextBox
    {
        protected static void ApplyPropertiesAccordingToTemplate(AutoConnectButtonTextBoxTemplate type, AutoConnectButtonTextBox b, Func<string> onClick)
        {
            // An existing Tag is kept; if it is not a ToolTip, the casts below return null and
            // tooltips are skipped.
            b.Button.Tag = b.Button.Tag ?? new ToolTip();

            if (type == AutoConnectButtonTextBoxTemplate.FilterButton)
            {
                // Without a callback, or when it returns null, the text becomes empty, so the
                // click also works as a reset.
                b.ButtonClick += (sender, args) => b.Text = onClick?.Invoke() ?? string.Empty;

                b.TextChanged += (sender, args) =>
                {
                    // Non-empty text swaps the search icon for a clear icon.
                    bool showClearButton = (sender as TextBox)?.Text.Length > 0;

                    var previousImage = b.Button.Image;
                    b.Button.Image = showClearButton
                        ? Resources.clear_textbox.ToBitmap()
                        : Resources.dpm_search.ToBitmap();
                    // ToBitmap creates a new bitmap each time, so the replaced image is disposed.
                    previousImage?.Dispose();
                    (b.Button.Tag as ToolTip)?.SetToolTip(b.Button,
                        showClearButton
                            ? Resources.TOOLTIP_Button_Reset
                            : Resources.TOOLTIP_Button_Filter);
                };

                // Sets the starting state, because TextChanged has not fired yet.
                b.Button.Image = Resources.dpm_search.ToBitmap();
                (b.Button.Tag as ToolTip)?.SetToolTip(b.Button, Resources.TOOLTIP_Button_Filter);
            }
            if (type == AutoConnectButtonTextBoxTemplate.BrowseButton)
            {
                // Keeps the current text when there is no callback or it returns null.
                b.ButtonClick += (sender, args) => b.Text = onClick?.Invoke() ?? b.Text;

                b.Button.Image = Resources.browse_printers.ToBitmap();
                (b.Button.Tag as ToolTip)?.SetToolTip(b.Button, Resources.TOOLTIP_Button_Browse);
            }
        }
        public static AutoConnectButtonTextBox FromTemplate(AutoConnectButtonTextBoxTemplate type, Func<string> onClick = null)
        {
            var b = new AutoConnectButtonTextBox() { Button = { FlatStyle = FlatStyle.Flat, FlatAppearance = { BorderSize = 0 } } };

            // Alpha 0 makes the hover background fully transparent.
            b.Button.FlatAppearance.MouseOverBackColor =
                System.Drawing.Color.FromArgb(0, System.Drawing.Color.White);
            ApplyPropertiesAccordingToTemplate(type, b, onClick);

            return b;
        }
    }
}
