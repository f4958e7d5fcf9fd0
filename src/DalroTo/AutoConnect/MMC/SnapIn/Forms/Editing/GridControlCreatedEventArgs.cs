/*
 * Wraps a DataGridView in event data so handlers receive the grid that was passed at construction.
 */
using System;
using System.Windows.Forms;

namespace DalroTo.AutoConnect.MMC.SnapIn.Forms.Editing
{
    public class GridControlCreatedEventArgs : EventArgs
    {
        /// <summary>
        /// Set only by the constructor, with no null check on the grid passed in.
        /// </summary>
        public DataGridView GridControl { get; private set; }

        public GridControlCreatedEventArgs(DataGridView grid)
        {
            GridControl = grid;
        }
    }
}
