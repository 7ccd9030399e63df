/*
 * A minimal control derived from ObsariaControlBase that creates a component container on
 * construction and releases it on disposal; every base-class hook it overrides has an empty body,
 * so it adds no event wiring or content of its own.
 */
using System.Windows.Forms;

namespace BradeNor.Windows.Forms
{
    public class TemplateControl : ObsariaControlBase
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;     

        }

        #region Constructors
        /// <summary>
        /// Construct a new instance
        /// </summary>
        public TemplateControl()
            : base()
        {
            // Assigns a new container to the inherited components field and switches to font-based
            // autoscaling.
            InitializeComponent();
        }
        #endregion

        #region System.Windows.Forms.Control implementation

        #region Control

        #region Overrides
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            // Cleared even when disposing is false, so a later Dispose call skips the container.
            components = null;
            
            base.Dispose(disposing);
        }

        #endregion
        #endregion
        #endregion

        #region BradeNor.Windows.Forms.ObsariaControlBase implementation

        #region AssignEventHandlers

        protected override void AssignEventHandlers()
        {
        }

        #endregion
        #region RemoveEventHandlers

        protected override void RemoveEventHandlers()
        {
        }

        #endregion
        #region InitializeContent

        protected override void InitializeContent()
        {
        }

        #endregion
        #region UpdateCurrentControlContents

        protected override void UpdateCurrentControlContents()
        {
        }


        /// <summary>
        /// The data array is ignored, whether null, empty or filled.
        /// </summary>
        protected override void UpdateCurrentControlContents(object[] data)
        {
        }

        #endregion

        #endregion

    }
}
