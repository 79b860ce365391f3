using System.Windows.Forms;

namespace LpDnpTestTypes
{
    /// <summary>A user control with a labelled text box, a button and a second text box, in tab order.</summary>
    public class EntryControl : UserControl
    {
        public Label NameLabel = new Label();
        public TextBox NameBox = new TextBox();
        public Button GoButton = new Button();
        public TextBox OtherBox = new TextBox();
        public int Clicks;

        public EntryControl()
        {
            NameLabel.Text = "&Name";
            NameLabel.TabIndex = 0;
            NameBox.TabIndex = 1;
            NameBox.Top = 30;
            GoButton.Text = "&Go";
            GoButton.TabIndex = 2;
            GoButton.Top = 60;
            GoButton.Click += delegate { Clicks++; };
            OtherBox.TabIndex = 3;
            OtherBox.Top = 90;
            Controls.AddRange(new Control[] { NameLabel, NameBox, GoButton, OtherBox });
            Size = new System.Drawing.Size(200, 120);
        }

        /// <summary>Has a reserved control method name.</summary>
        public void Initialize()
        {
        }

        public string FocusedName
        {
            get { return ActiveControl == null ? "" : ActiveControl.Name; }
        }
    }
}
