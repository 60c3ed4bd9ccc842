/*
 * Lets a user pick one or more assembly files and reports the control add-ins each one exports,
 * for a COM caller. The public ImportAddInLibrary shows the file dialog and passes each chosen
 * path, with one shared result collection, to the private overload. That overload skips assemblies
 * without an 8-byte public key token, reads the version, and loads the file. It then scans
 * exported classes and their interfaces for ControlAddInExportAttribute. During the scan
 * HandleAssemblyResolve is attached to the current AppDomain and probes for dependencies in the
 * directory stored in _directory, which must be set before attaching.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Dynamics.Framework.UI.Extensibility;
using System.Windows.Forms;
using System.Security;

namespace Microsoft.DynamicsNAV.AddInImporter
{
    [ProgId("Microsoft.DynamicsNAV.AddInImporter")]
    [ComVisible(true)]
    [Guid("F70FA7D3-6C3B-4e9f-99D0-B7BE042F9002")]
    [ClassInterface(ClassInterfaceType.None)]
    public class AddInImporter : IAddInImporter
    {
        /// <summary>
        /// Kept in a field so the handler attached before a scan is the same one detached after it.
        /// </summary>
        ResolveEventHandler _resolveHandler;
        /// <summary>
        /// Directory of the file currently being scanned; each file overwrites it, and
        /// HandleAssemblyResolve reads it.
        /// </summary>
        string _directory;

        public AddInImporter()
        {
            _resolveHandler = new ResolveEventHandler(HandleAssemblyResolve);
        }

        // This event handler is invoked if the Runtime or Compiler is not able to load the add-in assembly
        // It is assumed that the add-in assembly dependencies are situated in the same directory as the primary add-in assembly
        Assembly HandleAssemblyResolve(Object sender, ResolveEventArgs args)
        {
            string[]  tokens = args.Name.Split(',');
            string assemblyPath = Path.Combine(_directory, tokens[0].Trim() + ".dll");

            // Stays null when the file is absent or fails to load, so the runtime raises its own
            // load failure to whatever asked for the type.
            Assembly assembly = null;
            if (File.Exists(assemblyPath))
            {
                try
                {
                    assembly = Assembly.LoadFrom(assemblyPath);
                }
                catch (FileNotFoundException) { }
                catch (FileLoadException) { }
                catch (BadImageFormatException) { }
                catch (PathTooLongException) { }
            }

            return assembly;
        }

        // Print bytes in hexadecimal
        static string ToHex(byte[] input)
        {
            // Two characters per byte, so an 8-byte token yields 16 hex digits.
            StringBuilder sb = new StringBuilder(input.Length * 2);
            foreach (byte b in input)
            {
                // Lowercase and zero-padded, so byte 10 becomes "0a".
                sb.Append(b.ToString("x02"));
            }
            return sb.ToString();
        }

        [DispId(1)]
        [ComVisible(true)]
        public IAddInInfoCollection ImportAddInLibrary()
        {
            // Shared by every selected file, so entries from all files accumulate in one result.
            AddInInfoCollection addIns = new AddInInfoCollection();
            OpenFileDialog open = new OpenFileDialog();
            open.Title = Resources.SelectAssembly;
            open.Filter = Resources.FileFilter;
            open.DefaultExt = ".dll";
            open.Multiselect = true;

            // On cancel the empty collection is returned.
            if (open.ShowDialog() == DialogResult.OK)
            {
                // Messages appear only when exactly one file was chosen; with several, failing or
                // empty files are skipped silently so the rest still import.
                bool showError = (open.FileNames.Length == 1);
                foreach (string fileName in open.FileNames)
                {
                    ImportAddInLibrary(fileName, addIns, showError);
                }
            }

            return addIns;
        }

        private void ImportAddInLibrary(string fileName, AddInInfoCollection addIns, bool showError)
        {
            try
            {
                // Reads the identity from file metadata, so the key and version checks happen
                // before LoadFile.
                AssemblyName assemblyName = AssemblyName.GetAssemblyName(fileName);

                // Check if the assembly is strong named
                if (assemblyName.GetPublicKeyToken().Length != 8)
                {
                    // An assembly whose token is not 8 bytes contributes nothing.
                    if (showError)
                        MessageBox.Show(Resources.Warning_NoPublicKeyToken, Resources.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    return;
                }

                // Read public key token
                byte[] token = assemblyName.GetPublicKeyToken();

                // Read version
                string version = String.Empty;

                Version v = assemblyName.Version;
                if ((v != null) && ((v.Major > 0) || (v.Minor > 0)))
                    version = v.ToString(4);

                // Load assembly
                Assembly assembly = Assembly.LoadFile(fileName);

                // Must precede attaching the handler, because the handler builds probe paths from
                // it.
                _directory = Path.GetDirectoryName(fileName);
                // LoadFile does not look beside the file for dependencies, which reading exported
                // types and attributes may need.
                AppDomain.CurrentDomain.AssemblyResolve += _resolveHandler;

                try
                {
                    // Identify all exported types
                    foreach (Type type in assembly.GetExportedTypes())
                    {
                        // Interfaces, structs and enums are not scanned directly.
                        if (type.IsClass)
                        {
                            // Add Control Add-in
                            ControlAddInExportAttribute attribute = Attribute.GetCustomAttribute(type, typeof(ControlAddInExportAttribute), false) as ControlAddInExportAttribute;
                            // Lookup ignores inheritance, so a subclass of an exported class
                            // counts only if it carries the attribute itself.
                            if (attribute != null)
                            {
                                // An empty name adds no entry for the class, but its interfaces
                                // are still checked.
                                if (!String.IsNullOrEmpty(attribute.Name))
                                {
                                    AddInInfo info = new AddInInfo();
                                    info.AddInName = attribute.Name;
                                    info.PublicKey = ToHex(token);
                                    info.Version = version;

                                    DescriptionAttribute descAttribute = Attribute.GetCustomAttribute(type, typeof(DescriptionAttribute), false) as DescriptionAttribute;
                                    if (descAttribute != null)
                                        info.Description = descAttribute.Description;

                                    // Duplicate names are not filtered, here or across files.
                                    addIns.Add(info);
                                }

                                // Interfaces associated with Control Add-in are also accepted
                                // Interfaces are checked only for classes that carry the export
                                // attribute themselves.
                                foreach (Type ifType in type.GetInterfaces())
                                {
                                    // Interface entries use the interface's own name and
                                    // description but the assembly's token and version.
                                    attribute = Attribute.GetCustomAttribute(ifType, typeof(ControlAddInExportAttribute), false) as ControlAddInExportAttribute;
                                    if ((attribute != null) && (!String.IsNullOrEmpty(attribute.Name)))
                                    {
                                        AddInInfo info = new AddInInfo();
                                        info.AddInName = attribute.Name;
                                        info.PublicKey = ToHex(token);
                                        info.Version = version;

                                        DescriptionAttribute descAttribute = Attribute.GetCustomAttribute(ifType, typeof(DescriptionAttribute), false) as DescriptionAttribute;
                                        if (descAttribute != null)
                                            info.Description = descAttribute.Description;

                                        addIns.Add(info);
                                    }
                                }
                            }
                        }
                    }

                    // Show a message if no control add-in was found
                    if (showError && (addIns.Count == 0))
                        MessageBox.Show(Resources.Warning_NoAddInsFound, Resources.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                finally
                {
                    // Runs even when scanning throws, so later resolves in the domain are not sent
                    // to this directory.
                    AppDomain.CurrentDomain.AssemblyResolve -= _resolveHandler;
                }
            }
            catch (FileNotFoundException notFoundEx)
            {
                // Entries added before the failure stay in the collection.
                if (showError)
                    MessageBox.Show(notFoundEx.Message, Resources.Error);
            }
            catch (FileLoadException loadEx)
            {
                if (showError)
                    MessageBox.Show(loadEx.Message, Resources.Error);
            }
            catch (BadImageFormatException formatEx)
            {
                if (showError)
                    MessageBox.Show(formatEx.Message, Resources.Error);
            }
            catch (PathTooLongException tooLongEx)
            {
                if (showError)
                    MessageBox.Show(tooLongEx.Message, Resources.Error);
            }
            catch (SecurityException securityEx)
            {
                if (showError)
                    MessageBox.Show(securityEx.Message, Resources.Error);
            }
        }
    }
}
