namespace ImplantController
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Xml;

    public class ParameterListEditor : Form
    {
        private TreeNode lastHit;

        private ContextMenu child_menu = new ContextMenu();

        private ContextMenu parent_menu = new ContextMenu();

        private TreeView treeView1;

        private Button button1;

        private Button button2;

        private System.ComponentModel.IContainer components = null;

        public ParameterListEditor()
        {
            this.InitializeComponent();
        }

		private void ParameterListEditor_Load(object sender, EventArgs e)
        {
            //Standard XML library setup, for reading existing parameter "groups"
            XmlDocument doc = new XmlDocument();
            // With no resolver, external entities and DTDs referenced by the file are not fetched.
            doc.XmlResolver = null;
            doc.Load("Settings/Parameters.xml");

            // The file must have a root element named Data; each of its children becomes a group
            // and each grandchild's text a leaf.
            XmlNode node = doc.DocumentElement.SelectSingleNode("/Data");
            foreach (XmlNode xn in node.ChildNodes)
            {
                var node_to_add = new TreeNode(XmlConvert.DecodeName(xn.Name));

                //For each child..
                foreach (XmlNode child_xn in xn.ChildNodes)
                {
                    //Write a new leaf node.
                    node_to_add.Nodes.Add(new TreeNode(child_xn.InnerText));
                }

                //Write the group node into the tree.
                treeView1.Nodes.Add(node_to_add);
            }

            //Only the child nodes will get child menus.
            this.child_menu.MenuItems.Add(new MenuItem("Edit"));
            this.child_menu.MenuItems[0].Click += this.editNode_Click;
            this.child_menu.MenuItems.Add(new MenuItem("Remove"));
            this.child_menu.MenuItems[1].Click += this.removeNode_Click;

            this.parent_menu.MenuItems.Add(new MenuItem("Add"));
            this.parent_menu.MenuItems[0].Click += this.addNode_Click;
        }

        private void addNode_Click(object sender, EventArgs e)
        {
            //Focus an editNode instance; which will receive a name from the user.
            //Add the node to the partent node as a child.
            var node_editor = new editNode("", true);
            node_editor.ShowDialog();

            // An empty name is rejected and nothing is added; the user must choose Add again.
            if (node_editor.text.Length == 0)
			{
                MessageBox.Show("Please input a valid name!");
			} else
			{
                // Names are padded with one space on each side to match the saved format, such as
                // " Planar ".
                var newNode = new TreeNode(" " + node_editor.text + " ");
                this.lastHit.Nodes.Add(newNode);
            }            
		}

        private void editNode_Click(object sender, EventArgs e)
        {
            //Display an editNode instance into the lastHit TreeNode.
            var node_editor = new editNode(lastHit.Text, true);
            node_editor.ShowDialog();

            //Only check for naming duplicates if the node in question is a group.
            if (lastHit.Parent == null)
            {
                foreach (TreeNode tn in treeView1.Nodes)
                    //Let's make sure that there is no duplicate name, unless it's the exact same name, which it would be due to .text being same.
                    if (tn != lastHit && tn.Text == node_editor.text)
                    {
                        MessageBox.Show("Please select an unused name!");
                        this.editNode_Click(sender, e);
                        return;
                    }
            }

            //Change the node's name.
            lastHit.Text = node_editor.text;
        }

        private void removeNode_Click(object sender, EventArgs e)
        {
            // These two groups are compared with their padding, so the text must match exactly,
            // spaces included.
            if (lastHit.Text == " Planar " || lastHit.Text == " Capillary ")
            {
                DialogResult dialogResult = MessageBox.Show("This will remove one of two main platform groups. Continue?", "Deleting main groups, continue?", MessageBoxButtons.YesNo);
                if (dialogResult == DialogResult.No)
                    return;
            }

            //Check if we're deleting a parent, or a child.
            if (lastHit.Parent != null)
                lastHit.Parent.Nodes[lastHit.Index].Remove();
            else
                treeView1.Nodes[lastHit.Index].Remove();
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            //We're not using this at the moment.
        }

        private void treeView1_MouseClick(object sender, MouseEventArgs e)
        {
            //Only react to right-clicks on a node.
            if (e.Button == MouseButtons.Right)
            {
                TreeViewHitTestInfo info = treeView1.HitTest(e.X, e.Y);
                // The hit node is stored even when null; the menus are only shown for a real node,
                // so handlers never see that null.
                this.lastHit = info.Node;

                //No menus for empty nodes.
                if (info.Node == null) return;

                //If we're dealing with a group node, show a parent menu.
                if (info.Node.Parent == null && e.Button == MouseButtons.Right)
                {
                    this.parent_menu.Show(this.treeView1, e.Location);
                }
                //Otherwise we're dealing with an inner node.
                else if (info.Node.Parent != null && e.Button == MouseButtons.Right)
                {
                    this.child_menu.Show(this.treeView1, e.Location);
                }
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            //Close this instances.
            this.Close();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            //Write the original header text
            var xmlStuff = "<!-- Developer note: Please add data points into their" +
                "respective categories in the Data tree." +
                "You can delete DataPoints, but please, do not delete" +
                "the titles, and do not change the hierarchy of the file." +
                "When adding a data point, please use spaces before" +
                "and after the entry text(\"<DataPoint>Planar</DataPoint>\" => \"<DataPoint> Planar </DataPoint>\").-->\n\n<Data>";

            //For each first-tier node;
            foreach (TreeNode base_node in treeView1.Nodes)
            {
                //Open a tag, its name encoded so that spaces and other characters stay valid XML
                xmlStuff += "<" + XmlConvert.EncodeName(base_node.Text) + ">";

                //For each second-tier node;
                foreach (TreeNode child_node in base_node.Nodes)
                {
                    //Write an enclosed data point, its markup characters escaped
                    xmlStuff += "<DataPoint>" + System.Security.SecurityElement.Escape(child_node.Text) + "</DataPoint>";
                }

                //close the opened tag
                xmlStuff += "</" + XmlConvert.EncodeName(base_node.Text) + ">";
            }

            //Close the top-most tag.
            xmlStuff += "</Data>";

            //Setup a new XML library instance
            XmlDocument doc = new XmlDocument();
            // Parsing the built string first means a malformed document fails here rather than
            // overwriting the file.
            doc.LoadXml(xmlStuff);

            //Save the XML.
            doc.Save("Settings/Parameters.xml");

            //Close this instance.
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
            this.treeView1 = new TreeView();
            this.button1 = new Button();
            this.button2 = new Button();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.Location = new Point(12, 12);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new Size(209, 374);
            this.treeView1.TabIndex = 0;
            this.treeView1.AfterSelect += new TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.MouseClick += new MouseEventHandler(this.treeView1_MouseClick);
            // 
            // button1
            // 
            this.button1.Location = new Point(119, 392);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "Save";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new Point(38, 392);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // ParameterListEditor
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(236, 427);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.treeView1);
            this.Name = "ParameterListEditor";
            this.Text = "ParameterListEditor";
            this.Load += new EventHandler(this.ParameterListEditor_Load);
            this.ResumeLayout(false);
        }
    }
}
