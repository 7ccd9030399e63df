/*
 * Exercises the BradeNor.Windows.Forms controls: the file and folder browse buttons, the list view
 * column sorter, the colour modifier, the painted splitter, and the hook order of the dialog and
 * control bases. The browse tests show a real host form and arm WhenDialogShows before each
 * PerformClick. While the click blocks in the modal loop, the helper's timer finds the dialog and
 * answers it by setting its child controls and pressing its accept or cancel button. Each test
 * then checks the button's resulting properties and the order in which its events were raised.
 * Every test here shares Application.OpenForms and the UI message loop, so the tests are made to
 * run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BradeNor.Windows.Forms;
using Xunit;

namespace BradeNor.Tests
{
    /// <summary>Every test that shows a form runs in this collection, one at a time.</summary>
    [CollectionDefinition("Windows Forms", DisableParallelization = true)]
    public class WindowsFormsCollection
    {
    }

    /// <summary>
    /// Joining the serial collection keeps at most one of these tests' modal dialogs open at a
    /// time, which lets WhenDialogShows act on the first modal form it finds.
    /// </summary>
    [Collection("Windows Forms")]
    public class FormsTests
    {
        [Fact]
        public void FileBrowseButtonOpensAndSavesThroughItsDialogs()
        {
            // A fresh folder named by a GUID holds the two files for the multi-select step and
            // receives c.txt in the save step, and it is deleted recursively in the finally block.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(dir, "a.txt"), "a");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "b");
            var events = new List<string>();
            var seen = new List<string>();
            try
            {
                using (var host = new Form())
                {
                    // The filter holds two description and pattern pairs, so the dialog is
                    // expected to list "Text files" and "All files" as its file types.
                    var button = new FileBrowseButton { MultiSelect = true, Filter = "Text files|*.txt|All files|*.*", Title = "Pick", InitialDirectory = dir };
                    button.BeforeDialogDisplay += (s, e) => events.Add("before");
                    button.OperationSuccess += (s, e) => events.Add("success");
                    button.UserCancelled += (s, e) => events.Add("cancelled");
                    host.Controls.Add(button);
                    host.Show();

                    // Both quoted names are typed into the name box, so one accept selects a.txt
                    // and b.txt together, and the dialog's caption and type list are recorded
                    // before accepting.
                    using (WhenDialogShows(d => { seen.Add(d.Text); seen.Add(FileTypes(d)); TypeFileName(d, "\"a.txt\" \"b.txt\""); d.AcceptButton.PerformClick(); }))
                        button.PerformClick();
                    // FileNames holds full paths built on InitialDirectory, in the order they were
                    // typed.
                    Assert.Equal(new[] { Path.Combine(dir, "a.txt"), Path.Combine(dir, "b.txt") }, button.FileNames);

                    // The same button now shows a save dialog, and its new Title becomes the
                    // caption recorded in seen.
                    button.BrowseStyle = FileBrowseStyle.SaveFileDialog;
                    button.Title = "Save as";
                    using (WhenDialogShows(d => { seen.Add(d.Text); TypeFileName(d, "c.txt"); d.AcceptButton.PerformClick(); }))
                        button.PerformClick();
                    Assert.Equal(Path.Combine(dir, "c.txt"), button.FileName);

                    // When the dialog is cancelled, FileName keeps the value from the earlier
                    // save, LastDialogResult becomes Cancel, and UserCancelled is raised instead
                    // of OperationSuccess.
                    using (WhenDialogShows(d => d.CancelButton.PerformClick()))
                        button.PerformClick();
                    Assert.Equal(Path.Combine(dir, "c.txt"), button.FileName);
                    Assert.Equal(DialogResult.Cancel, button.LastDialogResult);
                }
                // seen records the caption of each accepted dialog, plus the type names from the
                // open dialog only, because the save step does not record them.
                Assert.Equal(new[] { "Pick", "Text files|All files", "Save as" }, seen);
                // Each click raises "before" first, then exactly one of "success" or "cancelled"
                // depending on how the dialog closed.
                Assert.Equal(new[] { "before", "success", "before", "success", "before", "cancelled" }, events);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void FolderBrowseButtonTakesTheFolderChosenInItsDialog()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var events = new List<string>();
            try
            {
                using (var host = new Form())
                {
                    // Description is expected to appear as the first Label in the dialog, and the
                    // test records its text between the "before" and "success" events.
                    var button = new FolderBrowseButton { RootPath = Environment.SpecialFolder.MyComputer, Description = "Choose" };
                    button.BeforeDialogDisplay += (s, e) => events.Add("before");
                    button.OperationSuccess += (s, e) => events.Add("success");
                    button.UserCancelled += (s, e) => events.Add("cancelled");
                    host.Controls.Add(button);
                    host.Show();

                    using (WhenDialogShows(d =>
                    {
                        events.Add(d.Controls.OfType<Label>().First().Text);
                        var tree = d.Controls.OfType<TreeView>().First();
                        // Among the children of the tree's first root node, the one tagged "/"
                        // stands for the filesystem root. From there the loop walks one path
                        // segment at a time, so a folder such as /tmp/abc becomes "tmp" and then
                        // "abc", and each node is expanded before its children are searched by
                        // text.
                        TreeNode node = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => "/".Equals(n.Tag));
                        foreach (string name in dir.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            node.Expand();
                            node = node.Nodes.Cast<TreeNode>().First(n => n.Text == name);
                        }
                        tree.SelectedNode = node;
                        d.AcceptButton.PerformClick();
                    }))
                        button.PerformClick();
                    // SelectedPath comes back as the full path of the tree node that was selected
                    // when the dialog was accepted.
                    Assert.Equal(dir, button.SelectedPath);

                    using (WhenDialogShows(d => d.CancelButton.PerformClick()))
                        button.PerformClick();
                    Assert.Equal(dir, button.SelectedPath);
                    Assert.Equal(DialogResult.Cancel, button.LastDialogResult);
                }
                // The label text sits between "before" and "success", which shows the Description
                // is already in place when the dialog is displayed after BeforeDialogDisplay.
                Assert.Equal(new[] { "before", "Choose", "success", "before", "cancelled" }, events);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ListViewColumnSorterOrdersRowsByAColumn()
        {
            using (var host = new Form())
            {
                var list = new ListView { View = View.Details, Dock = DockStyle.Fill };
                host.Controls.Add(list);
                host.Show();
                list.Columns.Add("Name");
                list.Columns.Add("Size");
                list.Items.Add(new ListViewItem(new[] { "b", "1" }));
                list.Items.Add(new ListViewItem(new[] { "c", "3" }));
                list.Items.Add(new ListViewItem(new[] { "a", "2" }));
                // Item "d" has no Size subitem, so it tests how the sorter handles a missing
                // column value.
                list.Items.Add(new ListViewItem("d"));

                // Sorting ascending on column 1 puts "d", which has no Size value, first, then
                // sizes 1, 2 and 3, which gives b, a and c, so the expected text is "dbac".
                list.ListViewItemSorter = new ListViewColumnSorter(1);
                list.Sort();
                Assert.Equal("dbac", string.Concat(list.Items.Cast<ListViewItem>().Select(i => i.Text)));

                // Passing false sorts column 0 in descending order, so the names come out as d, c,
                // b, a.
                list.ListViewItemSorter = new ListViewColumnSorter(0, false);
                list.Sort();
                Assert.Equal("dcba", string.Concat(list.Items.Cast<ListViewItem>().Select(i => i.Text)));
            }
        }

        [Fact]
        public void ColorModifierLightensAndDarkensWithinTheByteRange()
        {
            // Each channel moves by the given amount and is clamped to 0..255, and the alpha of
            // 128 comes back as 255. Lightening by 80 turns 200 into 280, which clamps to 255, 30
            // into 110, and 100 into 180. Darkening by 50 turns 200 into 150, 30 into -20, which
            // clamps to 0, and 100 into 50.
            Color color = Color.FromArgb(128, 200, 30, 100);
            Assert.Equal(Color.FromArgb(255, 255, 110, 180), ColorModifier.LightenColor(color, 80));
            Assert.Equal(Color.FromArgb(255, 150, 0, 50), ColorModifier.DarkenColor(color, 50));
        }

        [Fact]
        public void AdvancedSplitterSplitsTwoPanelsAndPaintsItsGradient()
        {
            using (var host = new Form { ClientSize = new Size(200, 100) })
            {
                var splitter = new PaintedSplitter { Dock = DockStyle.Left, Width = 8 };
                var left = new Panel { Dock = DockStyle.Left, Width = 50 };
                // Docking lays out the last control in the collection first, so left takes the
                // left edge, the splitter sits against it, and the Fill panel takes the rest of
                // the form.
                host.Controls.AddRange(new Control[] { new Panel { Dock = DockStyle.Fill }, splitter, left });
                host.Show();

                // Setting SplitPosition resizes the control docked beside the splitter, so the
                // left panel grows from 50 to 80 pixels wide.
                splitter.SplitPosition = 80;
                Assert.Equal(80, left.Width);

                using (var bitmap = new Bitmap(splitter.Width, splitter.Height))
                {
                    splitter.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                    // At mid height the border's leftmost column is drawn in ControlLightLight and
                    // its rightmost column in ControlDark.
                    Assert.Equal(SystemColors.ControlLightLight.ToArgb(), bitmap.GetPixel(0, 50).ToArgb());
                    Assert.Equal(SystemColors.ControlDark.ToArgb(), bitmap.GetPixel(bitmap.Width - 1, 50).ToArgb());

                    // Mono's Splitter fills its BackColor over the background before OnPaint, so
                    // DrawToBitmap shows only the border; the background is painted as Windows does.
                    using (var graphics = Graphics.FromImage(bitmap))
                        splitter.PaintBackground(graphics);
                    // Samples two pixels inside the border at the top-left and bottom-right
                    // corners; the gradient must be brighter at the top-left, and the assert
                    // message shows both colours if it is not.
                    Color top = bitmap.GetPixel(2, 2), bottom = bitmap.GetPixel(bitmap.Width - 3, bitmap.Height - 3);
                    Assert.True(top.GetBrightness() > bottom.GetBrightness(), top + " / " + bottom);
                }
            }
        }

        [Fact]
        public void DialogAndControlBasesCallTheirHooksInOrder()
        {
            var calls = new List<string>();
            var dialog = new RecordingDialog(calls);
            dialog.Controls.Add(new RecordingControl(calls));
            bool refuse = true;
            // The first Close is refused through Closing, so the dialog stays visible and no
            // teardown hook runs until refuse is cleared and Close is called again.
            dialog.Closing += (s, e) => e.Cancel = refuse;

            dialog.Show();
            dialog.Close();
            Assert.True(dialog.Visible);
            refuse = false;
            dialog.Close();

            // During Show, the child control's setup hooks run before the form's. Teardown runs
            // the form's hooks first and then the control's, and the refused close adds nothing to
            // the list.
            Assert.Equal(new[]
            {
                "control:AssignEventHandlers", "control:InitializeContent", "control:UpdateCurrentControlContents",
                "form:AssignEventHandlers", "form:SetInitialContent", "form:SetFormDisplay", "form:StartFormThreads",
                "form:TerminateFormThreads", "form:RemoveEventHandlers", "control:RemoveEventHandlers",
            }, calls);
        }

        #region Helpers

        /// <summary>
        /// Answers the next modal dialog as a user would; any dialog still open after ten seconds is cancelled.
        /// </summary>
        private static IDisposable WhenDialogShows(Action<Form> answer)
        {
            // A Windows Forms timer ticks on the UI thread, so it keeps firing while PerformClick
            // is blocked in the dialog's modal loop.
            var timer = new Timer { Interval = 50 };
            DateTime deadline = DateTime.Now.AddSeconds(10);
            // answered makes the answer run only once, even though the timer keeps ticking until
            // the caller disposes it.
            bool answered = false;
            timer.Tick += (s, e) =>
            {
                List<Form> modal = Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList();
                // Once the deadline has passed, every open modal form is cancelled on each tick,
                // so a dialog that was never answered cannot block the test forever.
                if (DateTime.Now > deadline)
                    modal.ForEach(f => f.DialogResult = DialogResult.Cancel);
                else if (!answered && modal.Count > 0)
                {
                    answered = true;
                    try
                    {
                        answer(modal[0]);
                    }
                    catch (Exception)
                    {
                        // The dialog did not look as expected: cancel it and let the test's own asserts fail.
                        modal[0].DialogResult = DialogResult.Cancel;
                    }
                }
            };
            timer.Start();
            // The timer is returned as the IDisposable, so leaving the using block stops the ticks
            // after the click returns.
            return timer;
        }

        /// <summary>
        /// The file-name box is taken to be the first editable drop-down ComboBox in the dialog.
        /// </summary>
        private static void TypeFileName(Form dialog, string fileName)
        {
            dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
        }

        /// <summary>
        /// The list of file types is taken from the first DropDownList ComboBox, and its items are
        /// joined with "|".
        /// </summary>
        private static string FileTypes(Form dialog)
        {
            var types = dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDownList);
            return string.Join("|", types.Items.Cast<object>());
        }

        private class PaintedSplitter : AdvancedSplitter
        {
            /// <summary>
            /// Calls the protected OnPaintBackground with a PaintEventArgs that covers the whole
            /// client area, so the test can paint the background onto its own bitmap.
            /// </summary>
            public void PaintBackground(Graphics graphics) { OnPaintBackground(new PaintEventArgs(graphics, ClientRectangle)); }
        }

        /// <summary>
        /// Each overridden hook of ModalDialogBase records its name with a "form:" prefix in the
        /// shared list.
        /// </summary>
        private class RecordingDialog : ModalDialogBase
        {
            private readonly List<string> calls;
            public RecordingDialog(List<string> calls) { this.calls = calls; }
            protected override void AssignEventHandlers() { calls.Add("form:AssignEventHandlers"); }
            protected override void SetInitialContent() { calls.Add("form:SetInitialContent"); }
            protected override void SetFormDisplay() { calls.Add("form:SetFormDisplay"); }
            protected override void StartFormThreads() { calls.Add("form:StartFormThreads"); }
            protected override void TerminateFormThreads() { calls.Add("form:TerminateFormThreads"); }
            protected override void RemoveEventHandlers() { calls.Add("form:RemoveEventHandlers"); }
        }

        /// <summary>
        /// Each overridden hook of TemplateControl records its name with a "control:" prefix in the
        /// same list as the dialog, so the two sequences can be compared in one order.
        /// </summary>
        private class RecordingControl : TemplateControl
        {
            private readonly List<string> calls;
            public RecordingControl(List<string> calls) { this.calls = calls; }
            protected override void AssignEventHandlers() { calls.Add("control:AssignEventHandlers"); }
            protected override void InitializeContent() { calls.Add("control:InitializeContent"); }
            protected override void UpdateCurrentControlContents() { calls.Add("control:UpdateCurrentControlContents"); }
            protected override void RemoveEventHandlers() { calls.Add("control:RemoveEventHandlers"); }
        }

        #endregion
    }
}
