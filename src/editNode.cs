namespace ImplantController
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Asks for one line. In text mode it is a name, given back in text. Otherwise it is a device
    /// range "first-last", where a single number n means n-n, given back in added_devices as
    /// [first, last]; a part that is not a number counts as 0, which the caller's range check
    /// refuses.
    /// </summary>
    public class editNode : Form
    {
        public string text;

        public int[] added_devices;

        private bool textMode;

        private TextBox textBox1;

        private Button button1;

        private System.ComponentModel.IContainer components = null;

        public editNode(string text, bool textMode)
        {
            this.InitializeComponent();
            this.textMode = textMode;
            this.textBox1.Text = text;
            this.readInput();
        }

        private void readInput()
        {
            this.text = this.textBox1.Text;
            if (!this.textMode)
            {
                var parts = this.text.Split('-').Select(p => int.TryParse(p.Trim(), out int n) ? n : 0).ToArray();
                this.added_devices = new int[] { parts[0], parts[parts.Length - 1] };
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.readInput();
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.textBox1 = new TextBox();
            this.button1 = new Button();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Location = new Point(12, 12);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(200, 20);
            this.textBox1.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Location = new Point(137, 38);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // editNode
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(224, 73);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textBox1);
            this.Name = "editNode";
            this.Text = "editNode";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
