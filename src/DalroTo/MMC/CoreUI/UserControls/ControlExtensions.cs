using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Threading;

namespace DalroTo.MMC.CoreUI.UserControls
{
    /// <summary>
    /// Extension Class for Controls - includes GetControlOfType, GetControlsOfType methods.
    /// </summary>
    public static class ControlExtensions
    {
        /// <summary>
        /// Safeinvokes the specified action.
        /// </summary>
        /// <param name="c">The c.</param>
        /// <param name="action">The action.</param>
        /// <param name="async">if set to <c>true</c> [async].</param>
        /// <param name="forceInvoke">if set to <c>true</c>, the action is always invoked through the control</param>
        /// <returns></returns>
        public static bool SafeInvoke(this Control c, MethodInvoker action, bool async = true,  bool forceInvoke = false)
        {
	        // Blocks the calling thread for up to 10 × 50 ms = 500 ms waiting for a handle, and
	        // returns false if none appears. Disposal ends the wait early.
	        int counter = 10;
	        while (!c.IsHandleCreated && !c.IsDisposed)
	        {
		        Thread.Sleep(50);
		        if (--counter == 0)
			        return false; // cannot invoke
	        }

	        // If the control is disposed or still has no handle, the action is not run, and the
	        // method returns false.
	        if (c.IsHandleCreated && !c.IsDisposed)
	        {
		        // forceInvoke queues the action through the control even on the owning thread.
		        if (c.InvokeRequired | forceInvoke)
		        {
			        if (async)
				        c.BeginInvoke(action);
			        else
				        c.Invoke(action);
			        return true;
		        }
		        else
		        {
			        // On the owning thread the action runs synchronously here.
			        action();
		        }
	        }
	        else
	        {
		        return false;
	        }
            return true;
        }

        /// <summary>
        /// Gets the controls of type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cCollection">Control collection to search</param>
        /// <returns><see cref="IEnumerable{T}"/> of specified control type.
        /// if there are no any controls, it will return empty enumerable.
        /// use <see cref="Enumerable.First"/>, <see cref="Enumerable.ElementAt{TSource}(System.Collections.Generic.IEnumerable{TSource},int)"/> and other to retrieve particular elements.</returns>
        public static IEnumerable<T> GetControlsOfType<T>(this Control.ControlCollection cCollection) where T : Control
        {
            // Lazy: direct children come first, then each child's descendants in order. The tree
            // is walked again on every enumeration.
            foreach (var sControl in cCollection.OfType<T>())
            {
                yield return sControl;
            }
            foreach (Control control in cCollection)
            {
                
                foreach (var sector in control.Controls.GetControlsOfType<T>())
                {
                    yield return sector;
                }
            }
            
        }

        /// <summary>
        /// Gets the control of specified type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cCollection">The c collection.</param>
        /// <returns>first control of specified type, or null (Nothing)</returns>
        public static T GetControlOfType<T>(this Control.ControlCollection cCollection) where T : Control
        {
            // Count walks the whole tree and ElementAt walks it again. The result is the first
            // match in the order above, or null when there is none.
            var controls = GetControlsOfType<T>(cCollection);
            if (controls.Count() > 0)
                return controls.ElementAt(0);

            return null;
        }

    }
}
