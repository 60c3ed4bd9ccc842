/*
 * Tests the importer end to end by calling ImportAddInLibrary as the host does, while a WinForms
 * timer answers the file dialog it opens. Import starts the timer before that blocking call, so
 * its ticks run inside the dialog's message loop, type the chosen paths and click Open, or cancel.
 * Captions of any other form are gathered in _boxes, which most tests check to see whether the
 * importer warned or reported an error. Entries flattens the result into strings for comparison.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Microsoft.DynamicsNAV.AddInImporter.Tests
{
    /// <summary>
    /// One test per job of the importer, called as the host client calls it, the dialog being
    /// answered by the test.
    /// </summary>
    public class ImporterTests
    {
        static readonly string AddInOne = AddIn("AddInOne");
        static readonly string AddInTwo = AddIn("AddInTwo");
        /// <summary>
        /// Taken from AddInTwo's folder, not the test folder, which the dependency test checks does
        /// not hold it.
        /// </summary>
        static readonly string Dependency = Path.Combine(Path.GetDirectoryName(AddInTwo), "AddInDependency.dll");
        /// <summary>
        /// Not an assembly, so loading it fails.
        /// </summary>
        static readonly string NotAnAssembly = Path.ChangeExtension(AddInOne, ".pdb");

        /// <summary>
        /// xUnit makes a new instance for each test, so each test starts with an empty list.
        /// </summary>
        readonly List<string> _boxes = new List<string>();

        static string AddIn(string name)
        {
            // Replace swaps the test project's name in the output path for the add-in's, so each
            // add-in must build into a folder laid out the same way.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory.Replace("AddInImporter.Tests", name), name + ".dll");
        }

        // Calls the importer and answers its dialog with the given files, or cancels it when none
        // are given; a dialog still open after that is closed, so the test always ends. Each other
        // form is a message box: its caption is kept and the box closed. The click is posted, so
        // that a box it opens doesn't hold up this tick.
        IAddInInfoCollection Import(params string[] files)
        {
            // Lets the paths be typed only once; if the dialog is still open on a later tick it is
            // closed, so a failed Open can't repeat.
            bool answered = false;
            using (Timer timer = new Timer())
            {
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (form.Text != Resources.SelectAssembly)
                        {
                            _boxes.Add(form.Text);
                            form.Close();
                        }
                        else if (answered || files.Length == 0)
                        {
                            form.Close();
                        }
                        else
                        {
                            answered = true;
                            // The editable combo box is the file name field; quoting each path
                            // lets several files be chosen at once.
                            form.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = "\"" + String.Join("\" \"", files) + "\"";
                            form.BeginInvoke(new MethodInvoker(form.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick));
                        }
                    }
                };
                timer.Start();
                // The using block disposes the timer once the call returns, ending its ticks.
                return new AddInImporter().ImportAddInLibrary();
            }
        }

        static string[] Entries(IAddInInfoCollection addIns)
        {
            return Enumerable.Range(0, addIns.Count).Select(i => addIns.GetInfo(i)).Select(a => a.AddInName + "|" + a.Version + "|" + a.Description).ToArray();
        }

        [Fact]
        public void ImportsTheClassesAndInterfacesOfOneAssembly()
        {
            IAddInInfoCollection addIns = Import(AddInOne);

            // UnnamedAddIn's empty name adds no entry; its interface gives ChartAddIn.
            Assert.Equal(new[] { "FirstAddIn|1.2.0.0|The first add-in", "ChartAddIn|1.2.0.0|A chart" }, Entries(addIns));
            string fullName = AssemblyName.GetAssemblyName(AddInOne).FullName;
            for (int i = 0; i < addIns.Count; i++)
            {
                Assert.Matches("^[0-9a-f]{16}$", addIns.GetInfo(i).PublicKey);
                Assert.EndsWith("PublicKeyToken=" + addIns.GetInfo(i).PublicKey, fullName);
            }
            Assert.Empty(_boxes);
        }

        [Fact]
        public void ImportsSeveralAssembliesPassingOverFailuresSilently()
        {
            IAddInInfoCollection addIns = Import(AddInOne, NotAnAssembly, AddInTwo);

            // The failing .pdb adds no entry and opens no box here, unlike when it is imported
            // alone.
            Assert.Equal(new[] { "FirstAddIn|1.2.0.0|The first add-in", "ChartAddIn|1.2.0.0|A chart", "SecondAddIn||", "SharedAddIn||" }, Entries(addIns));
            Assert.Empty(_boxes);
        }

        [Fact]
        public void WarnsOfAnUnsignedOrEmptyAssemblyAndReportsALoadError()
        {
            Assert.Equal(0, Import(Dependency).Count);
            Assert.Equal(0, Import(typeof(Assert).Assembly.Location).Count);
            Assert.Equal(0, Import(NotAnAssembly).Count);

            // The unsigned assembly and the one with no exports each warn; the unloadable file
            // gives an error.
            Assert.Equal(new[] { Resources.Warning, Resources.Warning, Resources.Error }, _boxes);
        }

        [Fact]
        public void ResolvesADependencyFromTheAddInsFolder()
        {
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AddInDependency.dll")));

            Assert.Equal(new[] { "SecondAddIn||", "SharedAddIn||" }, Entries(Import(AddInTwo)));
            Assert.Empty(_boxes);
        }

        [Fact]
        public void CancelReturnsAnEmptyList()
        {
            Assert.Equal(0, Import().Count);
            Assert.Empty(_boxes);
        }

        [Fact]
        public void TheHostReadsAndExtendsTheList()
        {
            IAddInInfoCollection addIns = Import(AddInOne);
            AddInInfo added = new AddInInfo();
            addIns.Add(added);

            Assert.Equal(3, addIns.Count);
            Assert.Same(added, addIns.GetInfo(2));
            // An index equal to Count is out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => addIns.GetInfo(addIns.Count));
        }
    }
}
