using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BradeNor.Windows.Forms
{
	/// <summary>
	/// Splitter that paints a gradient background and a raised border.
	/// </summary>
	[ToolboxBitmap(typeof(EmbeddedResourceFinder), 
		"BradeNor.Windows.Forms.AdvancedSplitter.bmp")]
	[ToolboxItem(true)]
	[DesignerCategory("Splitter" )]
	[Browsable(true)]
	public class AdvancedSplitter : System.Windows.Forms.Splitter
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public AdvancedSplitter()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}

			// Cleared outside the disposing check so finalizer-driven disposal also drops the
			// reference.
			this.components = null;

			base.Dispose(disposing);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			LinearGradientBrush brush;

			// The base background is painted first so the gradient fill is drawn over it.
			base.OnPaintBackground(e);

			brush = new LinearGradientBrush(new Rectangle(0, 0, this.Width, this.Height), 
				Color.White, 
				SystemColors.Control, 
				LinearGradientMode.ForwardDiagonal);

			// Fills the whole client area, covering what the base call painted. The gradient runs
			// from white at the top-left corner to the control colour at the bottom-right.
			e.Graphics.FillRectangle(brush, new Rectangle(0, 0, this.Width, this.Height));

			brush.Dispose();
			brush = null;

		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawLine(SystemPens.ControlLightLight, 0, this.Height, 0, 0);
			e.Graphics.DrawLine(SystemPens.ControlLightLight, 0, 0, this.Width, 0);
			// Right and bottom edges are drawn at Width - 1 and Height - 1 because pixels at Width
			// or Height fall outside the client area; the left and top edges stay on the first row
			// and column, giving a light top-left and dark bottom-right raised look.
			e.Graphics.DrawLine(SystemPens.ControlDark, this.Width - 1, 1, this.Width - 1, this.Height);
			e.Graphics.DrawLine(SystemPens.ControlDark, 0, this.Height - 1, this.Width, this.Height - 1);
		}
	}
}
