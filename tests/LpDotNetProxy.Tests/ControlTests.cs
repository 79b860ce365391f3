/*
 * Creates Windows Forms controls through LpDnpClassInstance.Create, realizes them into the handle
 * of a Form the test shows itself, and then drives them only through the proxy. The tests cover
 * run-mode placement, the panel that wraps a control in design mode, focus, and navigation by tab
 * stop, arrow and mnemonic. Which child ends up focused is read back from the fixture's Active
 * property. xUnit builds a new instance for each test, so each test gets its own shown window and
 * asks for the "Controls" domain again. The window must exist before RealizeControl is handed its
 * Handle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LpDotNetProxy;
using Xunit;
using ControlType = LpDotNetProxy.LpDnpClassInstance.ControlType;
using Usage = LpDotNetProxy.LpDnpClassInstance.Usage;

namespace LpDotNetProxy.Tests
{
    /// <summary>
    /// Windows Forms controls created through LpDnpClassInstance in a domain from GetDomain and
    /// realized in a Form of the test's own, which stands for the host's window (under Xvfb).
    /// </summary>
    public class ControlTests : IDisposable
    {
        /// <summary>
        /// Each test instance looks the domain up by the same name through Host.Domain, which
        /// passes it on to LpDnpUtility.GetDomain.
        /// </summary>
        private AppDomain mDomain = Host.Domain("Controls");
        private Form mHostWindow = new Form();

        public ControlTests()
        {
            // The window is shown here, before any test runs, so the Handle passed to
            // RealizeControl belongs to a window that already exists.
            mHostWindow.Show();
        }

        public void Dispose()
        {
            // xUnit calls Dispose after each test, so every test's host window is released before
            // the next test builds its own.
            mHostWindow.Dispose();
        }

        /// <summary>
        /// Creates the instance and realizes it at x 0, y 0 with width 200 and height 120. The
        /// design-mode test checks the wrapping panel against those same 200 by 120 numbers.
        /// </summary>
        private LpDnpClassInstance Realize(string assemblyFile, string className, bool designMode)
        {
            LpDnpClassInstance control = LpDnpClassInstance.Create(mDomain, assemblyFile, className, Usage.Instance);
            control.RealizeControl(mHostWindow.Handle, null, designMode, ControlType.Win32, 0, 0, 200, 120);
            return control;
        }

        /// <summary>
        /// An empty descriptor with no name, no unique name and zero indexes, for plain properties.
        /// The property name passed to InvokeGetProperty or InvokeSetProperty picks the property.
        /// </summary>
        private LpDnpPropertyInstance None()
        {
            return LpDnpPropertyInstance.Create(mDomain, "", "", 0);
        }

        private string Active(LpDnpClassInstance control)
        {
            // The tests compare this value with child names such as NameBox and GoButton to see
            // where a navigation call landed.
            return (string)control.InvokeGetProperty("Active", None());
        }

        [Fact]
        public void RealizeControlInRunModePlacesTheControl()
        {
            LpDnpClassInstance control = LpDnpClassInstance.Create(mDomain, Host.TypesFile, "LpDnpTestTypes.EntryControl", Usage.Instance);
            // The Location is set to 5,5 before realizing, so the assert below shows
            // RealizeControl moving the control to the 0,0 it is given.
            control.InvokeSetProperty("Location", None(), new Point(5, 5));
            control.RealizeControl(mHostWindow.Handle, null, false, ControlType.Win32, 0, 0, 200, 120);
            Assert.Equal(new Point(0, 0), control.InvokeGetProperty("Location", None()));
            Assert.Equal(ControlType.Win32, control.RenderType);
            // A realized Win32 control reports a real window handle, while a plain object keeps
            // IntPtr.Zero.
            Assert.NotEqual(IntPtr.Zero, control.WindowHandle);
        }

        [Fact]
        public void RealizeControlInDesignModeUsesADisabledPanelThatResizes()
        {
            LpDnpClassInstance control = Realize(Host.TypesFile, "LpDnpTestTypes.EntryControl", true);
            // In design mode the control's Parent is a panel, reached as a reference property.
            // That panel is disabled and takes the 200 by 120 size given to RealizeControl.
            LpDnpClassInstance panel = (LpDnpClassInstance)control.InvokeGetReferenceProperty("Parent", None());
            Assert.False((bool)panel.InvokeGetProperty("Enabled", None()));
            Assert.Equal(new Size(200, 120), panel.InvokeGetProperty("Size", None()));

            // While the control still matches the panel, ResizeControl gives 150 by 90 to both of
            // them.
            control.ResizeControl(150, 90);
            Assert.Equal(new Size(150, 90), control.InvokeGetProperty("Size", None()));
            Assert.Equal(new Size(150, 90), panel.InvokeGetProperty("Size", None()));

            // After the control is given its own 60 by 60, a second ResizeControl leaves that size
            // alone, as the assert below shows.
            control.InvokeSetProperty("Size", None(), new Size(60, 60));
            control.ResizeControl(150, 90);
            Assert.Equal(new Size(60, 60), control.InvokeGetProperty("Size", None()));
        }

        [Fact]
        public void GiveFocusFocusesAControlAndNotAPlainObject()
        {
            // The TextBox type is loaded from the System.Windows.Forms assembly's own file path,
            // not from the fixture assembly.
            LpDnpClassInstance textBox = Realize(typeof(TextBox).Assembly.Location, "System.Windows.Forms.TextBox", false);
            Assert.True(textBox.GiveFocus());
            // With the second argument true the call lands on the TextBox itself. With it false
            // the TextBox has no further stop, so the call returns false in either direction.
            Assert.True(textBox.FindNextControlByTabStop(true, true));
            Assert.False(textBox.FindNextControlByTabStop(true, false));
            Assert.False(textBox.FindNextControlByTabStop(false, false));
            // A Widget is a plain object, not a control, so it cannot take focus and GiveFocus
            // returns false.
            Assert.False(LpDnpClassInstance.Create(mDomain, Host.TypesFile, "LpDnpTestTypes.Widget", Usage.Instance).GiveFocus());
        }

        [Fact]
        public void TabStopsWrapOnEntryAndNotInside()
        {
            LpDnpClassInstance control = Realize(Host.TypesFile, "LpDnpTestTypes.EntryControl", false);
            // The stops run NameBox, GoButton, OtherBox. Entering with true lands on the first
            // one, two steps with false reach OtherBox, and a third step returns false instead of
            // wrapping. Entering again starts over at NameBox.
            Assert.True(control.FindNextControlByTabStop(true, true));
            Assert.Equal("NameBox", Active(control));
            Assert.True(control.FindNextControlByTabStop(true, false));
            Assert.True(control.FindNextControlByTabStop(true, false));
            Assert.Equal("OtherBox", Active(control));
            Assert.False(control.FindNextControlByTabStop(true, false));
            Assert.True(control.FindNextControlByTabStop(true, true));
            Assert.Equal("NameBox", Active(control));
        }

        [Fact]
        public void ArrowsMoveBackwardsForUpAndLeftAndForwardsOtherwise()
        {
            LpDnpClassInstance control = Realize(Host.TypesFile, "LpDnpTestTypes.EntryControl", false);
            // Entering first puts focus on NameBox, so each arrow below moves from a known child.
            control.FindNextControlByTabStop(true, true);
            // D and R step forward through NameBox, GoButton, OtherBox, and U and L step back: D
            // gives GoButton, R gives OtherBox, U goes back to GoButton and L to NameBox.
            Assert.True(control.FindNextControlByArrow('D'));
            Assert.Equal("GoButton", Active(control));
            Assert.True(control.FindNextControlByArrow('R'));
            Assert.Equal("OtherBox", Active(control));
            Assert.True(control.FindNextControlByArrow('U'));
            Assert.Equal("GoButton", Active(control));
            Assert.True(control.FindNextControlByArrow('L'));
            Assert.Equal("NameBox", Active(control));
        }

        /// <summary>
        /// Runs the same checks on the fixture's control class and on its form class.
        /// </summary>
        [Theory]
        [InlineData("LpDnpTestTypes.EntryControl")]
        [InlineData("LpDnpTestTypes.EntryForm")]
        public void MnemonicsSelectLabelledControlsAndClickButtons(string className)
        {
            LpDnpClassInstance control = Realize(Host.TypesFile, className, false);
            // The control is made Visible before the mnemonic searches run.
            control.InvokeSetProperty("Visible", None(), true);
            // N with true selects the control labelled by the mnemonic, NameBox. G with false
            // selects GoButton and also clicks it, which raises the fixture's Clicks counter to 1.
            Assert.True(control.FindNextControlByMnemonic('N', true));
            Assert.Equal("NameBox", Active(control));
            Assert.True(control.FindNextControlByMnemonic('G', false));
            Assert.Equal("GoButton", Active(control));
            Assert.Equal(1, control.InvokeGetVariable("Clicks"));
            // A letter no child uses finds nothing and returns false. ShowMnemonics is only called
            // here, with nothing asserted after it.
            Assert.False(control.FindNextControlByMnemonic('X', true));
            control.ShowMnemonics();
        }
    }
}
