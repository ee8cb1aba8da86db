using System;
using System.Windows.Forms;

using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Nmo;

#pragma warning disable 1591

namespace RulesControls
{
    /// <summary>
    /// A simple wrapper around UserControl to allow smo specific types
    /// for the parent context (rather than just System.Object).
    /// </summary>
    /// <typeparam name="P">An SMO type</typeparam>
    public abstract class RulesUserControl<P> : System.Windows.Forms.UserControl where P : SqlSmoObject
    {
        // For simple types - we can just set here
        protected P parentContext;

        // For complex types - we'll need to pass down
        protected abstract void UpdateParentContext();

        /// <summary>
        /// The parent context for the set of controls. For example, this might
        /// be the NSInstance for a subscription. This simplifies communication
        /// between contols - downstream controls can walk the SMO object tree
        /// to obtain their context.
        /// 
        /// Must set before use.
        /// </summary>
        public P ParentContext
        {
            get
            {
                return parentContext;
            }
            set
            {
                // Store first, because UpdateParentContext overrides read ParentContext to push
                // the value down to child controls. A null value is passed down the same way.
                parentContext = value;
                UpdateParentContext();
            }
        }

        /// <summary>
        /// Given a new parent context, set it in the control. Useful for use
        /// as an event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void HandleParentContextChange(object sender, SmoEventArgs<P> e)
        {
            // The types match SmoComboBox.SelectedChanged, so a chooser's selection can feed this
            // control directly.
            ParentContext = e.ParentContext;
        }

    }
}
