/*
 * Holds WinForms tooltips in tipTextDictionary, binds each to its control and text when
 * InitializeToolTipsInDictionary is called, and turns them all on or off whenever EventAggregator
 * raises ChangedEnabledToolTip. The dictionary must be assigned before that call, while the event
 * handler accepts it being null. The subscription taken in the constructor is dropped in Dispose.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ClassLibraryShared;

namespace MiteVex
{
    /// <summary>A user control whose tooltips are listed in tipTextDictionary and follow Options > Tooltips.</summary>
    class UserControlWithToolTips : UserControl
    {
        public class ToolTipInfo
        {
            public readonly Control control;
            public readonly string text;

            public ToolTipInfo(Control c, string text)
            {
                control = c;
                this.text = text;
            }
        }

        public Dictionary<ToolTip, ToolTipInfo> tipTextDictionary;

        public UserControlWithToolTips()
        {
            EventAggregator.ChangedEnabledToolTip += EventAggregator_ChangedEnabledToolTip;
        }

        /// <summary>Gives each tooltip of the dictionary its control and text.</summary>
        public void InitializeToolTipsInDictionary()
        {
            foreach (var item in tipTextDictionary)
            {
                item.Key.SetToolTip(item.Value.control, item.Value.text);
            }
        }

        private void EventAggregator_ChangedEnabledToolTip(bool enabled)
        {
            // An enable change that arrives before the dictionary is assigned is ignored.
            if (tipTextDictionary == null)
            {
                return;
            }
            foreach (ToolTip toolTip in tipTextDictionary.Keys)
            {
                toolTip.Active = enabled;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing before the base dispose stops the aggregator from calling into a
            // disposed control.
            EventAggregator.ChangedEnabledToolTip -= EventAggregator_ChangedEnabledToolTip;
            base.Dispose(disposing);
        }
    }
}
