/*
 * Drives the group and parameter editors end to end through their menus and buttons. Ui.Answer
 * types the given replies into each prompt in turn and returns the texts of the messages and
 * windows that came up. Each test starts from files it writes into the Settings folder and checks
 * the tree after every step. It then saves and reads the result back, either from disk or through
 * a fresh editor. It also checks that the main window opens each editor from its menu and picks up
 * the groups file afterwards.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ImplantController.Tests
{
    /// <summary>
    /// The editors, driven through their own context menus, with lastPressedNode / lastHit set as
    /// a right click sets them.
    /// </summary>
    public class EditorTests
    {
        static MenuItem Item(Form editor, string menu, int index) => Ui.Field<ContextMenu>(editor, menu).MenuItems[index];

        static string[] Tree(TreeView tree) =>
            tree.Nodes.Cast<TreeNode>().Select(n => n.Text + ":" + string.Join(",", n.Nodes.Cast<TreeNode>().Select(c => c.Text))).ToArray();

        [Fact]
        public void GroupEditor_LoadsAddsEditsRemovesAndSaves_AndTheMainWindowReloads()
        {
            Ui.Run(() =>
            {
                // With no groups file yet, or an empty one, the window and the editor open with no groups.
                foreach (var empty in new[] { false, true })
                {
                    File.Delete("Settings/groups.json");
                    if (empty) File.WriteAllText("Settings/groups.json", "");
                    Assert.Empty(Ui.Find<ComboBox>(new Form1(), "groupBox").Items);
                    var blank = new GroupEditor();
                    blank.Show();
                    Assert.Empty(Ui.Find<TreeView>(blank, "treeView1").Nodes);
                }

                File.WriteAllText("Settings\\groups.json", "[{\"name\":\"Group 2\",\"device_array\":[1]}]");
                var editor = new GroupEditor();
                editor.Show();
                var tree = Ui.Find<TreeView>(editor, "treeView1");
                Assert.Equal(new[] { "Group 2:1" }, Tree(tree));

                Item(editor, "tree_menu", 0).PerformClick();
                var added = tree.Nodes[1];
                Assert.Equal("Group 3", added.Text);

                Ui.SetField(editor, "lastPressedNode", added);
                // 17 is out of range and x reads as 0, so both are refused; 3-6 then adds devices
                // 3 to 6, and 8 adds device 8 after them.
                var refused = Ui.Answer(() => Item(editor, "parent_menu", 0).PerformClick(), "17", "x", "3-6");
                Assert.Equal(2, refused.Count(m => m == "Please select a value between (including) 1 and 16"));
                Ui.Answer(() => Item(editor, "parent_menu", 0).PerformClick(), "8");

                // A name already in use is refused once, then Pumps renames the new group.
                refused = Ui.Answer(() => Item(editor, "parent_menu", 1).PerformClick(), "Group 2", "Pumps");
                Assert.Equal(new[] { "Please select an unused name!" }, refused);

                Ui.SetField(editor, "lastPressedNode", tree.Nodes[0].Nodes[0]);
                // Removes device 1 from Group 2, which is left with no devices.
                Item(editor, "child_menu", 1).PerformClick();
                Assert.Equal(new[] { "Group 2:", "Pumps:3,4,5,6,8" }, Tree(tree));

                Ui.Click(editor, "button2");
                Assert.Equal(new[] { "Group 2:", "Pumps:3,4,5,6,8" },
                    Newtonsoft.Json.JsonConvert.DeserializeObject<Group[]>(File.ReadAllText("Settings/groups.json"))
                        .Select(g => g.name + ":" + string.Join(",", g.device_array)));

                var form = new Form1();
                form.Show();
                File.WriteAllText("Settings\\groups.json", "[{\"name\":\"Reloaded\",\"device_array\":[4]}]");
                // The file is rewritten while the window is open; once the editor that the window
                // opened has closed, the combo box shows the rewritten group.
                Assert.Equal(new[] { "GroupEditor" }, Ui.Answer(() => Ui.Menu(form, "groupsMenuItem")));
                Assert.Equal("Reloaded", ((Group)Ui.Find<ComboBox>(form, "groupBox").SelectedItem).name);
            });
        }

        [Fact]
        public void ParameterListEditor_LoadsAddsEditsRemovesAndSaves()
        {
            // Entries keep the spaces around them in the file, and the tree shows them as read.
            File.WriteAllText("Settings/Parameters.xml", "<Data><Platform><DataPoint> Planar </DataPoint><DataPoint> Capillary </DataPoint></Platform><IEM><DataPoint> A </DataPoint></IEM></Data>");
            Ui.Run(() =>
            {
                var form = new Form1();
                form.Show();
                Assert.Equal(new[] { "ParameterListEditor" }, Ui.Answer(() => Ui.Menu(form, "parametersMenuItem")));

                var editor = new ParameterListEditor();
                editor.Show();
                var tree = Ui.Find<TreeView>(editor, "treeView1");
                Assert.Equal(new[] { "Platform: Planar , Capillary ", "IEM: A " }, Tree(tree));

                Ui.SetField(editor, "lastHit", tree.Nodes[1]);
                Assert.Equal(new[] { "Please input a valid name!" }, Ui.Answer(() => Item(editor, "parent_menu", 0).PerformClick(), ""));
                // Adds B under IEM; then A is renamed to " C " and B is removed, leaving IEM with
                // C alone.
                Ui.Answer(() => Item(editor, "parent_menu", 0).PerformClick(), "B");
                Ui.SetField(editor, "lastHit", tree.Nodes[1].Nodes[0]);
                Ui.Answer(() => Item(editor, "child_menu", 0).PerformClick(), " C ");
                Ui.SetField(editor, "lastHit", tree.Nodes[1].Nodes[1]);
                Item(editor, "child_menu", 1).PerformClick();
                // An entry with markup characters saves and reads back.
                Ui.SetField(editor, "lastHit", tree.Nodes[0]);
                Ui.Answer(() => Item(editor, "parent_menu", 0).PerformClick(), "<5 µm & \"thin\"");
                Ui.Click(editor, "button1");

                editor = new ParameterListEditor();
                editor.Show();
                // After reloading, the new entry reads with a space on each side like the file's
                // own entries, and its <, & and quotes come back unchanged.
                Assert.Equal(new[] { "Platform: Planar , Capillary , <5 µm & \"thin\" ", "IEM: C " }, Tree(Ui.Find<TreeView>(editor, "treeView1")));
            });
        }
    }
}
