using System.Windows.Forms;

namespace LpDnpTestTypes
{
    /// <summary>Fills a container with a labelled text box, a button and a second text box, in tab order.</summary>
    public static class Entry
    {
        public static Button Fill(ContainerControl container)
        {
            Label label = new Label { Name = "NameLabel", Text = "&Name", TabIndex = 0 };
            TextBox nameBox = new TextBox { Name = "NameBox", TabIndex = 1, Top = 30 };
            Button button = new Button { Name = "GoButton", Text = "&Go", TabIndex = 2, Top = 60 };
            TextBox otherBox = new TextBox { Name = "OtherBox", TabIndex = 3, Top = 90 };
            container.Controls.AddRange(new Control[] { label, nameBox, button, otherBox });
            container.Size = new System.Drawing.Size(200, 120);
            return button;
        }
    }

    /// <summary>A user control the host embeds.</summary>
    public class EntryControl : UserControl
    {
        public int Clicks;

        public EntryControl()
        {
            Entry.Fill(this).Click += delegate { Clicks++; };
        }

        /// <summary>Has a reserved control method name.</summary>
        public void Initialize()
        {
        }

        public string Active
        {
            get { return ActiveControl == null ? "" : ActiveControl.Name; }
        }
    }

    /// <summary>A form the host embeds.</summary>
    public class EntryForm : Form
    {
        public int Clicks;

        public EntryForm()
        {
            Entry.Fill(this).Click += delegate { Clicks++; };
        }

        public string Active
        {
            get { return ActiveControl == null ? "" : ActiveControl.Name; }
        }
    }
}
