namespace ImplantController
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using Newtonsoft.Json;

    internal class group
    {
        public string name { get; set; }

        public List<int> device_array { get; set; }
    }

    public class GroupEditor : Form
    {
        private int lastGroupNumber = 0;

        private TreeNode lastPressedNode;

        private ContextMenu child_menu = new ContextMenu();

        private ContextMenu parent_menu = new ContextMenu();

        private ContextMenu tree_menu = new ContextMenu();

        private TreeView treeView1;

        private Button button1;

        private Button button2;

        private System.ComponentModel.IContainer components = null;

        public GroupEditor()
        {
            this.InitializeComponent();
        }

        private void updateGroups()
        {
            // The file holds a JSON array of objects with "name" and "device_array"; a missing or
            // empty file gives no groups.
            List<group> availableGroups = (File.Exists("Settings/groups.json") ? JsonConvert.DeserializeObject<List<group>>(File.ReadAllText("Settings/groups.json")) : null) ?? new List<group>();

            // BeginUpdate and EndUpdate keep the tree from redrawing once per added node during
            // the load.
            this.treeView1.BeginUpdate();

            foreach (var g in availableGroups)
            {
                var g_node = new TreeNode(g.name);

                foreach (int i in g.device_array)
                    g_node.Nodes.Add(i.ToString());

                this.treeView1.Nodes.Add(g_node);

                //This bit will actively keep our group numbering up to date.
                if (Regex.IsMatch(g.name, "Group [0-9]+"))
                    lastGroupNumber = Math.Max(lastGroupNumber, int.Parse(g.name.Split(' ').Last()));
            }

            this.treeView1.EndUpdate();
        }

        private void editNode_Click(object sender, EventArgs e)
        {
            //Display an editNode instance into the lastPressedNode TreeNode.
            var node_editor = new editNode(lastPressedNode.Text, true);
            node_editor.ShowDialog();

            //Only check for naming duplicates if the node in question is a group.
            if (lastPressedNode.Parent == null)
            {
                foreach (TreeNode tn in treeView1.Nodes)
                    //Let's make sure that there is no duplicate name, unless it's the exact same name, which it would be due to .text being same.
                    if (tn != lastPressedNode && tn.Text == node_editor.text)
                    {
                        MessageBox.Show("Please select an unused name!");
                        // Reopens the dialog recursively until the name is unique; each retry adds
                        // a stack frame, and the name is not changed until a unique one is given.
                        this.editNode_Click(sender, e);
                        return;
                    }
            }

            //Change the node's name.
            lastPressedNode.Text = node_editor.text;
        }

        private void removeNode_Click(object sender, EventArgs e)
        {
            // Removal goes through the parent collection by index, so lastPressedNode must still
            // be attached to the tree.
            if (lastPressedNode.Parent != null)
                lastPressedNode.Parent.Nodes[lastPressedNode.Index].Remove();
            else
                treeView1.Nodes[lastPressedNode.Index].Remove();
        }

        private void addGroup_Click(object sender, EventArgs e)
        {
            // The counter is incremented before use, so after loading "Group 5" and "Group 3" the
            // next group is "Group 6"; it never checks whether that name already exists.
            var newGroup = new TreeNode("Group " + (++lastGroupNumber).ToString());
            treeView1.Nodes.Add(newGroup);
        }

        private void addDevice_Click(object sender, EventArgs e)
        {
            //Focus an editNode instance; which will receive an integer array from the user.
            var node_editor = new editNode("0", false);
            node_editor.ShowDialog();

            //If the integer range contains an integer not inside the even 1-16 range, it will return and call this same function in which we got from.
            foreach (int i in node_editor.added_devices)
                if (!Enumerable.Range(1, 16).Contains(i))
                {
                    MessageBox.Show("Please select a value between (including) 1 and 16");
                    this.addDevice_Click(sender, e);
                    return;
                }

            //If it reaches this point, it means that the group field has been met. 
            //Write all integers in range as a new TreeNode into the lastPressed node.
            for (int i = node_editor.added_devices[0]; i <= node_editor.added_devices[1]; ++i)
            {
                var deviceToAdd = new TreeNode(i.ToString());
                // lastPressedNode is a group here because only the parent menu offers this item,
                // so its index addresses a top-level node.
                treeView1.Nodes[lastPressedNode.Index].Nodes.Add(deviceToAdd);
            }
        }

        private void GroupEditor_Load(object sender, EventArgs e)
        {
            //The menu buttons
            this.child_menu.MenuItems.Add(new MenuItem("Edit"));
            this.child_menu.MenuItems[0].Click += this.editNode_Click;
            this.child_menu.MenuItems.Add(new MenuItem("Remove"));
            this.child_menu.MenuItems[1].Click += this.removeNode_Click;

            this.parent_menu.MenuItems.Add(new MenuItem("Add a device"));
            this.parent_menu.MenuItems[0].Click += this.addDevice_Click;
            this.parent_menu.MenuItems.Add(new MenuItem("Edit"));
            this.parent_menu.MenuItems[1].Click += this.editNode_Click;
            this.parent_menu.MenuItems.Add(new MenuItem("Remove"));
            this.parent_menu.MenuItems[2].Click += this.removeNode_Click;

            //The tree menu button(s)
            this.tree_menu.MenuItems.Add(new MenuItem("Add a group"));
            this.tree_menu.MenuItems[0].Click += this.addGroup_Click;

            this.updateGroups();
        }

        private void treeView1_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            //Assume that the pressed node is being right-clicked.
            if (e.Button == MouseButtons.Right)
            {
                // The node is stored so the menu handlers, which receive no node, know which one
                // to act on.
                this.lastPressedNode = e.Node;

                //If we're dealing with a group node, show a parent menu.
                if (e.Node.Parent == null)
                    this.parent_menu.Show(this.treeView1, e.Location);
                //Otherwise we're dealing with an inner node.
                else if (e.Node.Parent != null)
                    this.child_menu.Show(this.treeView1, e.Location);
            }
        }

        private void treeView1_MouseClick(object sender, MouseEventArgs e)
        {
            //We're not using this at the moment.
        }

        private void treeView1_MouseDown(object sender, MouseEventArgs e)
        {
            TreeViewHitTestInfo test = treeView1.HitTest(e.X, e.Y);

            //Right-clicking empty space; force a group menu on.
            if (test.Node == null && e.Button == MouseButtons.Right)
            {
                this.tree_menu.Show(this.treeView1, e.Location);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            //Just close the instance.
            this.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            //Just a simple JSON file saving, using the IO and JSON libraries.
            List<group> groupsToSave = new List<group>();

            foreach (TreeNode tn in this.treeView1.Nodes)
            {
                var group = new group();
                group.name = tn.Text;
                group.device_array = new List<int>();
                foreach (TreeNode node in tn.Nodes)
                    group.device_array.Add(int.Parse(node.Text));

                // Duplicate channels are dropped and the rest sorted, so adding 3..6 then 5..8
                // saves 3 through 8 once each.
                group.device_array = new List<int>(group.device_array.Distinct());
                group.device_array.Sort();

                groupsToSave.Add(group);
            }

            string json = JsonConvert.SerializeObject(groupsToSave, Formatting.Indented);

            var file_to_write = new FileInfo("Settings\\groups.json");
            // Creates the Settings folder if needed so WriteAllText does not fail on a missing
            // directory.
            if (!file_to_write.Exists) file_to_write.Directory.Create();
            File.WriteAllText(file_to_write.FullName, json);

            this.Close();
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            //We're not using this at the moment.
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
            this.treeView1.Size = new Size(245, 393);
            this.treeView1.TabIndex = 0;
            this.treeView1.AfterSelect += new TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseClick);
            this.treeView1.MouseClick += new MouseEventHandler(this.treeView1_MouseClick);
            this.treeView1.MouseDown += new MouseEventHandler(this.treeView1_MouseDown);
            // 
            // button1
            // 
            this.button1.Location = new Point(51, 411);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "Cancel";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new Point(132, 411);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "Save";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // GroupEditor
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(269, 446);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.treeView1);
            this.Name = "GroupEditor";
            this.Text = "GroupEditor";
            this.Load += new EventHandler(this.GroupEditor_Load);
            this.ResumeLayout(false);
        }
    }
}
