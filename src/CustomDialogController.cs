/*
 * Dismisses itself through whichever controller was stored in Presentor when its button fires the
 * ButtonClick action, so the presenting code must set Presentor before showing it.
 */
using System;

using Foundation;
using AppKit;

namespace MacMBoxExport
{
    [Register ("CustomDialogController")]
    public class CustomDialogController : NSViewController
    {
        NSViewController _presentor;

        #region Constructors
        public CustomDialogController(IntPtr handle) : base(handle)
        {
        }
        #endregion

        #region View Life Cycle
        public NSViewController Presentor
        {
            get
            {
                return _presentor;
            }

            set
            {
                _presentor = value;
            }
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
        }

        [Action("ButtonClick:")]
        void ButtonClick(NSObject sender)
        {
            // Throws if Presentor was never set, because there is no presenter to call.
            Presentor.DismissViewController(this);
        }
        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }
}
